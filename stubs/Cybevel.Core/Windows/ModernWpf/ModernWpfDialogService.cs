// Stand-in for Cybevel.Core.ModernWpf.ModernWpfDialogService of the maker's core library.
using System.Windows;
using System.Windows.Media;
using Cybevel.Core.Presentation;

namespace Cybevel.Core.ModernWpf
{
    /// <summary>
    /// Shows the dialogs as modal windows on the application's UI thread, from any thread. Each action is a button;
    /// the returned index is the one chosen. The dialogs without actions show one "OK" button.
    /// </summary>
    public class ModernWpfDialogService : IWpfDialogService
    {
        private static readonly List<string> OkOnly = new List<string> { "OK" };

        private double fontSize = SystemFonts.MessageFontSize;

        /// <summary>
        /// The font size of the message and buttons (the title is larger).
        /// </summary>
        public void SetFontSize(double fontSize)
        {
            this.fontSize = fontSize;
        }

        public Task ShowErrorAsync(string message, string title = "")
        {
            return ShowAsync(message, OkOnly, title, true);
        }

        public Task<int> ShowErrorAsync(string message, List<string> actions, string title = "")
        {
            return ShowAsync(message, actions, title, true);
        }

        public Task ShowErrorAsync(Exception exception, string title = "")
        {
            return ShowAsync(exception.Message, OkOnly, title, true);
        }

        public Task<int> ShowErrorAsync(Exception exception, List<string> actions, string title = "")
        {
            return ShowAsync(exception.Message, actions, title, true);
        }

        public Task<int> ShowErrorAsync(string message, List<string> actions, ImageSource image, string title)
        {
            return ShowAsync(message, actions, title, true, images: new[] { image });
        }

        public Task<int> ShowErrorAsync(string message, List<string> actions, IEnumerable<ImageSource> images, string imageCaption, string title)
        {
            return ShowAsync(message, actions, title, true, images: images.ToList(), imageCaption: imageCaption);
        }

        public Task ShowMessageAsync(string message, string title = "")
        {
            return ShowAsync(message, OkOnly, title, false);
        }

        public Task<int> ShowMessageAsync(string message, List<string> actions, string title = "", List<MessageHyperlink>? hyperlinks = null)
        {
            return ShowAsync(message, actions, title, false, hyperlinks);
        }

        private Task<int> ShowAsync(string message, List<string> actions, string title, bool isError, List<MessageHyperlink>? hyperlinks = null, IReadOnlyList<ImageSource>? images = null, string imageCaption = "")
        {
            return Application.Current.Dispatcher.InvokeAsync(() => new MessageDialogWindow(
                title,
                message,
                actions,
                hyperlinks ?? new List<MessageHyperlink>(),
                images ?? Array.Empty<ImageSource>(),
                imageCaption,
                isError,
                fontSize).ShowChoice()).Task;
        }
    }
}
