using System.Windows;
using System.Windows.Controls;
using Cybevel.Core.Presentation;
using System.Linq;
using System.Windows.Data;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using CableAssembly.UI;
using System;
using CableAssembly.Views;
using CableAssembly.Results;
using CableAssembly.ViewModels;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for RunTestPage.xaml
    /// </summary>
    public partial class RunTestPage : WindowedControl, IPresenter<WindowedControl>
    {
        private readonly DataGridBuilderHelper dataGridBuilderHelper;
        private bool firstLoad;
        private bool realTimeDialogIsOpen;
        private readonly RunTestViewFactory runTestViewFactory;
        private bool testContentGenerated;
        public WindowedControl CurrentContent { get; private set; }

        /// <summary>
        /// Dialog command bindings are cleared so that pressing Escape does not close the dialog
        /// outside GoBack.
        /// </summary>
        public RunTestPage(DataGridBuilderHelper dataGridBuilderHelper, RunTestViewFactory runTestViewFactory)
        {
            InitializeComponent();
            this.dataGridBuilderHelper = dataGridBuilderHelper;
            this.runTestViewFactory = runTestViewFactory;
            firstLoad = true;
            testContentGenerated = false;
            realTimeDialogIsOpen = false;
            // Clear command bindings so that hiding the dialog with the esc key doesn't lead to problems
            realTimeDialog.CommandBindings.Clear();
        }

        /// <summary>
        /// Ignored until the first load has run, so nothing is shown before the bindings exist.
        /// </summary>
        public void Present(WindowedControl content)
        {
            if (!firstLoad)
            {
                CurrentContent = content;
                realTimeContent.Content = content;

                // ShowAsync is not awaited; the flag stops a second show while the dialog is still
                // open.
                if (!realTimeDialogIsOpen)
                {
                    realTimeDialog.ShowAsync(ModernWpf.Controls.ContentDialogPlacement.InPlace);
                    realTimeDialogIsOpen = true;
                }
                content.Focus();
            }
        }

        /// <summary>
        /// Clear the flag before Hide so the Closing handler lets the dialog close.
        /// </summary>
        public void GoBack(WindowedControl previousContent)
        {
            realTimeDialogIsOpen = false;
            realTimeDialog.Hide();
        }

        /// <summary>
        /// On the first load the bindings are set; on later loads the view is rebuilt if the data
        /// context changed without generating one.
        /// </summary>
        private void RunTest_Loaded(object sender, RoutedEventArgs e)
        {
            if (firstLoad)
            {
                // Bind the serialNumberTextBox text property to the serial number property in the run test view model
                Binding serialNumberBinding = new Binding("SerialNumber");
                serialNumberBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                serialNumberBinding.Mode = BindingMode.TwoWay;
                serialNumberTextBox.SetBinding(TextBox.TextProperty, serialNumberBinding);
                Binding lengthBinding = new Binding("Length");
                lengthBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                lengthBinding.Mode = BindingMode.TwoWay;
                lengthTextBox.SetBinding(TextBox.TextProperty, lengthBinding);
                firstLoad = false;
            }
            else
            {
                // Normally the view should already be made when the page is navigated to, but sometimes there is
                // data but no view so this ensures the view is created
                if (!testContentGenerated && TestContentControl.DataContext != null)
                {
                    // The previous view is disposed before it is replaced.
                    if (TestContentControl.Content is IDisposable d)
                    {
                        d.Dispose();
                    }
                    TestContentControl.Content = runTestViewFactory.CreateRunTestView((IRunTestViewModel)TestContentControl.DataContext);
                }
            }
            // Reset the flag so the view is checked again the next time the page is loaded
            testContentGenerated = false;
        }

        /// <summary>
        /// Cancels every dialog button so the dialog is closed only through GoBack.
        /// </summary>
        private void RealTimeDialog_ButtonClick(global::ModernWpf.Controls.ContentDialog sender, global::ModernWpf.Controls.ContentDialogButtonClickEventArgs args)
        {
            args.Cancel = true;
        }

        private void RealTimeDialog_Closing(global::ModernWpf.Controls.ContentDialog sender, global::ModernWpf.Controls.ContentDialogClosingEventArgs args)
        {
            // Prevent the dialog from closing unless it was closed via Hide()
            if (realTimeDialogIsOpen)
                args.Cancel = true;
        }

        /// <summary>
        /// A null data context leaves the current view in place.
        /// </summary>
        private void TestContentControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (TestContentControl.DataContext != null)
            {
                // If the content is replaced with something else and is disposable, dispose it
                if (TestContentControl.Content is IDisposable d)
                {
                    d.Dispose();
                }

                TestContentControl.Content = runTestViewFactory.CreateRunTestView((IRunTestViewModel)TestContentControl.DataContext);
                testContentGenerated = true;
            }
        }
    }
}
