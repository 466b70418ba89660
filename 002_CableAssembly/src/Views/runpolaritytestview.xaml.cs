/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CableAssembly.Views
{
    public partial class RunPolarityTestView : UserControl
    {
        public RunPolarityTestView()
        {
            InitializeComponent();
        }
    }
}
