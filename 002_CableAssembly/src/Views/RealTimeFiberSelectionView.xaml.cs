/*
 * Code-behind for the real-time fiber selection view; its constructor only loads the content
 * defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for RealTimeFiberSelectionView.xaml
    /// </summary>
    public partial class RealTimeFiberSelectionView : UserControl
    {
        public RealTimeFiberSelectionView()
        {
            InitializeComponent();
        }
    }
}
