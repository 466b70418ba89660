/*
 * Main window that shows the presented content and passes typed text to the barcode service.
 * Present puts the given control in the presenter area and records it as CurrentContent; GoBack
 * does nothing. The preview handlers see input before child controls do. Every text character goes
 * to the service in order. While a scan is in progress, Tab and Return are marked handled so they
 * don't reach the focused control.
 */
using Cybevel.Core.Presentation;
using Cybevel.Core.Utility;
using Cybevel.Core.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cybevel.Core;

namespace CableAssembly
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, IPresenter<WindowedControl>
    {
        private readonly IBarcodeService barcodeService;

        public MainWindow(IBarcodeService barcodeService)
        {
            InitializeComponent();

            this.barcodeService = barcodeService;
        }

        public WindowedControl CurrentContent
        {
            get;
            private set;
        }

        public void Present(WindowedControl content)
        {
            this.CurrentContent = content;
            this.applicationPresenter.Content = content;
        }

        public void GoBack(WindowedControl previousContent)
        {
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.barcodeService.ScanningBarcode)
            {
                if (e.Key == Key.Tab || e.Key == Key.Return)
                {
                    e.Handled = true;
                }
            }
        }

        private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var text = e.Text;
            // One text composition can hold more than one character, so each one is passed to the
            // service separately, in order.
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                this.barcodeService.Input(c);
            }
        }
    }
}
