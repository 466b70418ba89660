/*
 * Page with no code-behind behaviour: constructing it just runs InitializeComponent to load the
 * XAML layout.
 */
using Cybevel.Core.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for SelectTestPage.xaml
    /// </summary>
    public partial class SelectTestPage : WindowedControl
    {
        public SelectTestPage()
        {
            InitializeComponent();
        }
    }
}
