/*
 * Page code-behind with no logic of its own; the constructor only loads the XAML-defined layout
 * via InitializeComponent.
 */
using Cybevel.Core.Presentation;
using Cybevel.Core.WPF.Converters;
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for LogsPage.xaml
    /// </summary>
    public partial class LogsPage : WindowedControl
    {
        public LogsPage()
        {
            InitializeComponent();
        }
    }
}
