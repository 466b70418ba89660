/*
 * Code-behind for the polarity summaries user control; its constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for PolaritySummariesControl.xaml
    /// </summary>
    public partial class PolaritySummariesControl : UserControl
    {
        public PolaritySummariesControl()
        {
            this.InitializeComponent();
        }
    }
}
