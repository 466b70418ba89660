/*
 * Code-behind for the polarity detection user control; its constructor only loads the content
 * defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for PolarityDetectionControl.xaml
    /// </summary>
    public partial class PolarityDetectionControl : UserControl
    {
        public PolarityDetectionControl()
        {
            InitializeComponent();
        }
    }
}
