// Stand-in for ModernWpf.Controls.Layout, StackLayout and UniformGridLayout of the ModernWpfUI package (not served).
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    /// <summary>
    /// Sizes and places the children of a <see cref="LayoutPanel"/> or an <see cref="ItemsRepeater"/>.
    /// </summary>
    public abstract class Layout
    {
        internal abstract Size Measure(UIElementCollection children, Size availableSize);

        internal abstract void Arrange(UIElementCollection children, Size finalSize);
    }

    /// <summary>
    /// Puts the children one after the other, with Spacing between them.
    /// </summary>
    public class StackLayout : Layout
    {
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        public double Spacing { get; set; }

        internal override Size Measure(UIElementCollection children, Size availableSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            Size slot = horizontal ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
            double along = Spacing * Math.Max(0, children.Count - 1);
            double across = 0;
            foreach (UIElement child in children)
            {
                child.Measure(slot);
                along += horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                across = Math.Max(across, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        internal override void Arrange(UIElementCollection children, Size finalSize)
        {
            double offset = 0;
            foreach (UIElement child in children)
            {
                Size size = child.DesiredSize;
                if (Orientation == Orientation.Horizontal)
                {
                    child.Arrange(new Rect(offset, 0, size.Width, finalSize.Height));
                    offset += size.Width + Spacing;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, size.Height));
                    offset += size.Height + Spacing;
                }
            }
        }
    }

    /// <summary>
    /// Puts the children in rows of equal cells (as wide as the widest child, at least MinItemWidth),
    /// as many to a row as fit with MinColumnSpacing between them. The room left over goes into
    /// the cells (ItemsStretch Fill) or evenly around them (ItemsJustification SpaceEvenly).
    /// </summary>
    public class UniformGridLayout : Layout
    {
        public UniformGridLayoutItemsJustification ItemsJustification { get; set; }

        public UniformGridLayoutItemsStretch ItemsStretch { get; set; }

        public double MinColumnSpacing { get; set; }

        public double MinItemWidth { get; set; }

        internal override Size Measure(UIElementCollection children, Size availableSize)
        {
            foreach (UIElement child in children)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            Size cell = CellSize(children);
            int columns = Columns(children.Count, cell.Width, availableSize.Width);
            int rows = columns == 0 ? 0 : (children.Count + columns - 1) / columns;
            return new Size(Math.Max(0, columns * (cell.Width + MinColumnSpacing) - MinColumnSpacing), rows * cell.Height);
        }

        internal override void Arrange(UIElementCollection children, Size finalSize)
        {
            Size cell = CellSize(children);
            int columns = Columns(children.Count, cell.Width, finalSize.Width);
            double free = Math.Max(0, finalSize.Width - columns * (cell.Width + MinColumnSpacing) + MinColumnSpacing);
            double width = cell.Width;
            double start = 0;
            double gap = MinColumnSpacing;
            if (ItemsStretch == UniformGridLayoutItemsStretch.Fill)
            {
                width += free / Math.Max(1, columns);
            }
            else if (ItemsJustification == UniformGridLayoutItemsJustification.SpaceEvenly)
            {
                start = free / (columns + 1);
                gap += start;
            }
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Arrange(new Rect(start + (i % columns) * (width + gap), (i / columns) * cell.Height, width, cell.Height));
            }
        }

        private Size CellSize(UIElementCollection children)
        {
            Size cell = new Size(MinItemWidth, 0);
            foreach (UIElement child in children)
            {
                cell.Width = Math.Max(cell.Width, child.DesiredSize.Width);
                cell.Height = Math.Max(cell.Height, child.DesiredSize.Height);
            }
            return cell;
        }

        private int Columns(int count, double cellWidth, double availableWidth)
        {
            if (count == 0 || double.IsInfinity(availableWidth) || cellWidth + MinColumnSpacing <= 0)
            {
                return count;
            }
            return Math.Clamp((int)((availableWidth + MinColumnSpacing) / (cellWidth + MinColumnSpacing)), 1, count);
        }
    }

    /// <summary>
    /// Where a <see cref="UniformGridLayout"/> puts the room left over in a row.
    /// </summary>
    public enum UniformGridLayoutItemsJustification
    {
        Start,
        SpaceEvenly,
    }

    /// <summary>
    /// Whether a <see cref="UniformGridLayout"/> widens its cells to fill a row.
    /// </summary>
    public enum UniformGridLayoutItemsStretch
    {
        None,
        Fill,
    }
}
