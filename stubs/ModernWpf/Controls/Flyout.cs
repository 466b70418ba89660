// Stand-in for ModernWpf.Controls.Flyout, FlyoutPresenter and FlyoutService of the ModernWpfUI package (not served).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace ModernWpf.Controls
{
    /// <summary>
    /// Content shown in a light-dismiss popup below the button it is attached to with
    /// <see cref="FlyoutService"/>.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Flyout
    {
        private Popup? popup;
        private FlyoutPresenter? presenter;

        /// <summary>
        /// Raised when the popup has closed.
        /// </summary>
        public event EventHandler<object>? Closed;

        public UIElement? Content { get; set; }

        internal void ShowAt(FrameworkElement target)
        {
            if (popup == null)
            {
                presenter = new FlyoutPresenter { Content = Content };
                popup = new Popup
                {
                    StaysOpen = false,
                    Placement = PlacementMode.Bottom,
                    Child = new Border
                    {
                        Background = SystemColors.WindowBrush,
                        BorderBrush = SystemColors.ActiveBorderBrush,
                        BorderThickness = new Thickness(1),
                        Padding = new Thickness(12),
                        // The adorner layer carries the ControlHelper headers.
                        Child = new AdornerDecorator { Child = presenter },
                    },
                };
                popup.Closed += (_, _) => Closed?.Invoke(this, EventArgs.Empty);
            }

            // The popup is outside the page's tree: it takes the page's data and names from the target.
            presenter!.DataContext = target.DataContext;
            NameScope.SetNameScope(popup, FindNameScope(target));
            popup.PlacementTarget = target;
            popup.IsOpen = true;
        }

        private static INameScope? FindNameScope(DependencyObject? element)
        {
            while (element != null && NameScope.GetNameScope(element) == null)
            {
                element = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element);
            }
            return element == null ? null : NameScope.GetNameScope(element);
        }
    }

    /// <summary>
    /// The control that holds a <see cref="Flyout"/>'s content in its popup.
    /// </summary>
    public class FlyoutPresenter : ContentControl
    {
    }

    /// <summary>
    /// Attaches a <see cref="Flyout"/> to a button: a click on the button opens it.
    /// </summary>
    public static class FlyoutService
    {
        public static readonly DependencyProperty FlyoutProperty =
            DependencyProperty.RegisterAttached("Flyout", typeof(Flyout), typeof(FlyoutService), new PropertyMetadata(null, OnFlyoutChanged));

        public static Flyout? GetFlyout(DependencyObject element)
        {
            return (Flyout?)element.GetValue(FlyoutProperty);
        }

        public static void SetFlyout(DependencyObject element, Flyout? value)
        {
            element.SetValue(FlyoutProperty, value);
        }

        private static void OnFlyoutChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is ButtonBase button && e.OldValue == null)
            {
                button.Click += (_, _) => GetFlyout(button)?.ShowAt(button);
            }
        }
    }
}
