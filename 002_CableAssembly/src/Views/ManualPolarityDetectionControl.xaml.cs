/*
 * Code-behind for the manual polarity detection user control; its constructor does nothing more
 * than load the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for ManualPolarityDetectionControl.xaml
    /// </summary>
    public partial class ManualPolarityDetectionControl : UserControl
    {
        public ManualPolarityDetectionControl()
        {
            InitializeComponent();
        }
    }
}
