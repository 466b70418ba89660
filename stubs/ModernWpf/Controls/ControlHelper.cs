// Stand-in for ModernWpf.Controls.ControlHelper (the Header attached property) of the ModernWpfUI package (not served).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ModernWpf.Controls
{
    /// <summary>
    /// Attached Header of a text or password box: a caption shown above the box (in its adorner
    /// layer; the box's top margin grows by the caption's height to make room for it).
    /// </summary>
    public static class ControlHelper
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof(object), typeof(ControlHelper), new PropertyMetadata(null, OnHeaderChanged));

        private static readonly DependencyProperty HeaderAdornerProperty =
            DependencyProperty.RegisterAttached("HeaderAdorner", typeof(HeaderAdorner), typeof(ControlHelper));

        public static object? GetHeader(Control control)
        {
            return control.GetValue(HeaderProperty);
        }

        public static void SetHeader(Control control, object? value)
        {
            control.SetValue(HeaderProperty, value);
        }

        private static void OnHeaderChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is not Control control)
            {
                return;
            }
            if (control.GetValue(HeaderAdornerProperty) is HeaderAdorner adorner)
            {
                adorner.Text = e.NewValue?.ToString() ?? string.Empty;
                return;
            }

            // This stub turns the header into text with ToString and draws it in the adorner layer
            // above a top margin grown by its height, while ModernWpf shows the header object
            // itself through the box's template without changing the margin. A later change to
            // null clears the text here but keeps the grown margin.
            adorner = new HeaderAdorner(control) { Text = e.NewValue?.ToString() ?? string.Empty };
            control.SetValue(HeaderAdornerProperty, adorner);
            Thickness margin = control.Margin;
            control.Margin = new Thickness(margin.Left, margin.Top + adorner.TextHeight, margin.Right, margin.Bottom);
            // The adorner layer is there only once the control is loaded (again after each reload).
            control.Loaded += (_, _) =>
            {
                if (VisualTreeHelper.GetParent(adorner) == null)
                {
                    AdornerLayer.GetAdornerLayer(control)?.Add(adorner);
                }
            };
        }

        private sealed class HeaderAdorner : Adorner
        {
            private readonly TextBlock caption = new TextBlock();

            public HeaderAdorner(UIElement element)
                : base(element)
            {
                IsHitTestVisible = false;
                AddVisualChild(caption);
            }

            public string Text
            {
                get => caption.Text;
                set => caption.Text = value;
            }

            public double TextHeight
            {
                get
                {
                    caption.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    return caption.DesiredSize.Height + 4;
                }
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index)
            {
                return caption;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                caption.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                caption.Arrange(new Rect(new Point(0, -caption.DesiredSize.Height - 4), caption.DesiredSize));
                return finalSize;
            }
        }
    }
}
