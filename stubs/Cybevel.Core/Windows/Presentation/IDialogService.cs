// Stand-in for Cybevel.Core.Presentation.IDialogService of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// Modal message and error dialogs. The overloads with <c>actions</c> show one button per action and return the
    /// index of the one chosen; the others show a single OK button.
    /// </summary>
    public interface IDialogService
    {
        Task ShowErrorAsync(string message, string title = "");

        Task<int> ShowErrorAsync(string message, List<string> actions, string title = "");

        /// <summary>
        /// Shows the exception's message.
        /// </summary>
        Task ShowErrorAsync(Exception exception, string title = "");

        Task<int> ShowErrorAsync(Exception exception, List<string> actions, string title = "");

        Task ShowMessageAsync(string message, string title = "");

        Task<int> ShowMessageAsync(string message, List<string> actions, string title = "", List<MessageHyperlink>? hyperlinks = null);
    }
}
