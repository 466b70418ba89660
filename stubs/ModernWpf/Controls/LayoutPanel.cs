// Stand-in for ModernWpf.Controls.LayoutPanel and SimpleStackPanel of the ModernWpfUI package (not served).
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    /// <summary>
    /// A panel that leaves sizing and placing its children to its <see cref="Layout"/> (a vertical
    /// stack when it has none).
    /// </summary>
    public class LayoutPanel : Panel
    {
        private static readonly Layout DefaultLayout = new StackLayout();

        private Layout? layout;

        public Layout? Layout
        {
            get => layout;
            set
            {
                layout = value;
                InvalidateMeasure();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return (layout ?? DefaultLayout).Measure(InternalChildren, availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            (layout ?? DefaultLayout).Arrange(InternalChildren, finalSize);
            return finalSize;
        }
    }

    /// <summary>
    /// A stack panel (the app uses it as a plain vertical stack).
    /// </summary>
    public class SimpleStackPanel : StackPanel
    {
    }
}
