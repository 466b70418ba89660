// Stand-in for Cybevel.Core.Presentation.IFileAndFolderSelectionService of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// File and folder pickers.
    /// </summary>
    public interface IFileAndFolderSelectionService
    {
        /// <param name="title">The caption of the picker.</param>
        FileAndFolderSelectionResult SelectFolder(string title);
    }
}
