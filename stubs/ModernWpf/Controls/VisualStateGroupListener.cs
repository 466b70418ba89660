// Stand-in for ModernWpf.Controls.VisualStateGroupListener of the ModernWpfUI package (not served).
using System.Windows;

namespace ModernWpf.Controls
{
    /// <summary>
    /// Attached to a visual state group as its listener (the app names it and attaches it, and
    /// reads nothing from it).
    /// </summary>
    public class VisualStateGroupListener : FrameworkElement
    {
        public static readonly DependencyProperty ListenerProperty =
            DependencyProperty.RegisterAttached("Listener", typeof(VisualStateGroupListener), typeof(VisualStateGroupListener));

        public static VisualStateGroupListener? GetListener(VisualStateGroup group)
        {
            return (VisualStateGroupListener?)group.GetValue(ListenerProperty);
        }

        public static void SetListener(VisualStateGroup group, VisualStateGroupListener? value)
        {
            group.SetValue(ListenerProperty, value);
        }
    }
}
