// Stand-in for Notification.Wpf.Controls.NotificationArea of the Notification.Wpf package (not served).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Notification.Wpf.Controls
{
    /// <summary>
    /// Shows notifications stacked in the bottom right corner of its place; each one goes away
    /// after a while or when it is clicked.
    /// </summary>
    public class NotificationArea : StackPanel
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(8);

        public NotificationArea()
        {
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Shows a notification with a title and a message; may be called from any thread.
        /// </summary>
        public void Show(string title, string message)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.InvokeAsync(() => Show(title, message));
                return;
            }

            Border card = new Border
            {
                Background = SystemColors.InfoBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(12, 8, 12, 8),
                Margin = new Thickness(8),
                MaxWidth = 360,
                Child = new StackPanel
                {
                    Children =
                    {
                        new TextBlock { Text = title, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap },
                        new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap },
                    },
                },
            };
            TextElement.SetForeground(card, SystemColors.InfoTextBrush);
            DispatcherTimer timer = new DispatcherTimer { Interval = ShowTime };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                Children.Remove(card);
            };
            card.MouseLeftButtonUp += (_, _) => Children.Remove(card);
            Children.Add(card);
            timer.Start();
        }
    }
}
