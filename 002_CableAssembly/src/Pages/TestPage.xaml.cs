/*
 * Test page that acts as a presenter, showing one WindowedControl at a time inside its TestContent
 * element. Present and GoBack do the same thing: both set CurrentContent and the displayed content
 * to the given control. Going back therefore needs the caller to pass the earlier control, because
 * no history is kept.
 */
using System.Windows;
using System.Windows.Controls;

using CableAssembly.Models;
using CableAssembly.UI;

using Cybevel.Core.Environment;
using Cybevel.Core.Presentation;
using Cybevel.Core.WPF.Controls;

using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

using Microsoft.Extensions.DependencyInjection;

using Cybevel.Hardware.Devices.Hardware;
using Cybevel.Hardware.Services.Singletons;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.Core.Presentation.Behaviors;
using Cybevel.TestPlanAutomation.TestPlans.TestElements;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for TestPage.xaml
    /// </summary>
    public partial class TestPage : WindowedControl, IPresenter<WindowedControl>
    {
        
        #region IPresenter

        /// <summary>
        /// Tracks the shown control so callers can read it; it is null until Present or GoBack is
        /// first called.
        /// </summary>
        public WindowedControl CurrentContent { get; private set; }

        public void GoBack(WindowedControl previousContent)
        {
            CurrentContent = previousContent;
            TestContent.Content = previousContent;
        }

        public void Present(WindowedControl content)
        {
            CurrentContent = content;
            TestContent.Content = content;
        }

        #endregion


        #region Constructor

        public TestPage()
        {
            InitializeComponent();
        }

        #endregion


    }

}
