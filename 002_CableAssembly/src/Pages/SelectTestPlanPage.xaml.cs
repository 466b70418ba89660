using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using CableAssembly.Models;
using CableAssembly.UI;
using Cybevel.Core.Environment;
using Cybevel.Core.Presentation;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using Cybevel.TestPlanAutomation.TestPlans.TestElements;
using Microsoft.Extensions.DependencyInjection;
using Cybevel.Core.Presentation.Behaviors;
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
