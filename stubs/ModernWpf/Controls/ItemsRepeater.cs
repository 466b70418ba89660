// Stand-in for ModernWpf.Controls.ItemsRepeater and ItemsRepeaterElementPreparedEventArgs of the ModernWpfUI package (not served).
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    /// <summary>
    /// Makes an element from ItemTemplate for each item of ItemsSource (the item is its data
    /// context) and places the elements with its Layout; made anew when the items change.
    /// </summary>
    public class ItemsRepeater : LayoutPanel
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ItemsRepeater), new PropertyMetadata(null, OnItemsSourceChanged));

        private DataTemplate? itemTemplate;

        /// <summary>
        /// Raised for each element made, once it is among the children.
        /// </summary>
        public event TypedEventHandler<ItemsRepeater, ItemsRepeaterElementPreparedEventArgs>? ElementPrepared;

        public object? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate? ItemTemplate
        {
            get => itemTemplate;
            set
            {
                itemTemplate = value;
                MakeElements();
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsRepeater repeater = (ItemsRepeater)d;
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                CollectionChangedEventManager.RemoveHandler(oldItems, repeater.Items_CollectionChanged);
            }
            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                CollectionChangedEventManager.AddHandler(newItems, repeater.Items_CollectionChanged);
            }
            repeater.MakeElements();
        }

        private void Items_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            MakeElements();
        }

        private void MakeElements()
        {
            Children.Clear();
            if (ItemsSource is not IEnumerable items)
            {
                return;
            }
            int index = 0;
            foreach (object item in items)
            {
                UIElement element = itemTemplate?.LoadContent() as UIElement ?? new ContentPresenter();
                if (element is FrameworkElement frameworkElement)
                {
                    frameworkElement.DataContext = item;
                }
                if (element is ContentPresenter presenter)
                {
                    presenter.Content = item;
                }
                Children.Add(element);
                ElementPrepared?.Invoke(this, new ItemsRepeaterElementPreparedEventArgs(element, index++));
            }
        }
    }

    /// <summary>
    /// Arguments of <see cref="ItemsRepeater.ElementPrepared"/>: the element made and the index of its item.
    /// </summary>
    public sealed class ItemsRepeaterElementPreparedEventArgs : EventArgs
    {
        internal ItemsRepeaterElementPreparedEventArgs(UIElement element, int index)
        {
            Element = element;
            Index = index;
        }

        public UIElement Element { get; }

        public int Index { get; }
    }
}
