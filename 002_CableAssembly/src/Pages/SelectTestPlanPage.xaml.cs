using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using CableAssembly.Models;
using CableAssembly.UI;
using Cybevel.Core.Environment;
using Cybevel.Core.Presentation;
using Cybevel.TestPlanAutomation.Data.Models;
using Cybevel.TestPlanAutomation.Models;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.TestElements;
using Microsoft.Extensions.DependencyInjection;
using Cybevel.TestPlanAutomation.UI.TestPlans;
using static Cybevel.TestPlanAutomation.Security.CommonAccessRoles;
using Cybevel.Core.Presentation.Behaviors;
using Cable_Assembly.Models.WLS;
using Cybevel.TestPlanAutomation.Data.Tables;
using CableAssembly.Data;
using ModernWpf;
using Cybevel.Core.Logging;
using Microsoft.Extensions.Logging;

namespace CableAssembly.Pages
{
    public partial class SelectTestPlanPage : WindowedControl
    {

        #region Constructor

        /// <summary>
        /// Page for choosing a test plan. The constructor only loads the XAML, so any state or
        /// bindings come from outside this file.
        /// </summary>
        public SelectTestPlanPage()
        {
            InitializeComponent();
        }

        #endregion

    }

}
