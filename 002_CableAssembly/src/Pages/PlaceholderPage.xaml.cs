/*
 * Bare page whose constructor only builds its XAML-declared layout through InitializeComponent,
 * adding no behaviour of its own.
 */
using Cybevel.Core.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for PlaceholderPage.xaml
    /// </summary>
    public partial class PlaceholderPage : WindowedControl
    {
        public PlaceholderPage()
        {
            InitializeComponent();
        }
    }
}
