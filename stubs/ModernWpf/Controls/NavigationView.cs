// Stand-in for ModernWpf.Controls.NavigationView of the ModernWpfUI package (not served).
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    /// <summary>
    /// A pane on the left (header, list of menu items, footer) beside the content.
    /// </summary>
    public class NavigationView : ContentControl
    {
        public static readonly DependencyProperty MenuItemsSourceProperty =
            DependencyProperty.Register(nameof(MenuItemsSource), typeof(object), typeof(NavigationView));

        public static readonly DependencyProperty PaneHeaderProperty =
            DependencyProperty.Register(nameof(PaneHeader), typeof(UIElement), typeof(NavigationView));

        public static readonly DependencyProperty PaneFooterProperty =
            DependencyProperty.Register(nameof(PaneFooter), typeof(UIElement), typeof(NavigationView));

        static NavigationView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationView), new FrameworkPropertyMetadata(typeof(NavigationView)));
        }

        /// <summary>
        /// The menu items listed in the pane.
        /// </summary>
        public object? MenuItemsSource
        {
            get => GetValue(MenuItemsSourceProperty);
            set => SetValue(MenuItemsSourceProperty, value);
        }

        public UIElement? PaneHeader
        {
            get => (UIElement?)GetValue(PaneHeaderProperty);
            set => SetValue(PaneHeaderProperty, value);
        }

        public UIElement? PaneFooter
        {
            get => (UIElement?)GetValue(PaneFooterProperty);
            set => SetValue(PaneFooterProperty, value);
        }
    }
}
