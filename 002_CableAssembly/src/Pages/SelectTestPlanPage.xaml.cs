using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CableAssembly.Adapters;
using CableAssembly.ViewModels;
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
        /// Page for choosing a test plan. The constructor only loads the XAML.
        /// </summary>
        public SelectTestPlanPage()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Hands each test plan of the list to the view model's filter.
        /// </summary>
        private void TestPlansViewSource_Filter(object sender, FilterEventArgs e)
        {
            ((SelectTestPlanViewModel)DataContext).FilterTestPlanCommand.Execute(new FilterAdapter(e));
        }

        /// <summary>
        /// Filters the list again whenever the filter text changes.
        /// </summary>
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((CollectionViewSource)Resources["TestPlansViewSource"]).View?.Refresh();
        }

    }

}
