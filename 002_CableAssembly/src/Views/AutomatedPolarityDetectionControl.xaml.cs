/*
 * Code-behind for the automated polarity detection user control; its constructor only loads the
 * content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for AutomatedPolarityDetectionControl.xaml
    /// </summary>
    public partial class AutomatedPolarityDetectionControl : UserControl
    {
        public AutomatedPolarityDetectionControl()
        {
            InitializeComponent();
        }
    }
}
