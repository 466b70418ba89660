// Stand-in for Cybevel.Core.Presentation.IWpfDialogService of the maker's core library.
using System.Windows.Media;

namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// <see cref="IDialogService"/> plus error dialogs that show images.
    /// </summary>
    public interface IWpfDialogService : IDialogService
    {
        Task<int> ShowErrorAsync(string message, List<string> actions, ImageSource image, string title);

        /// <param name="imageCaption">Shown under each image with its number, e.g. "Detector 1".</param>
        Task<int> ShowErrorAsync(string message, List<string> actions, IEnumerable<ImageSource> images, string imageCaption, string title);
    }
}
