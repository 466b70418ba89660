// Stand-in for Cybevel.Core.Presentation.FileAndFolderSelectionResult of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// What a file or folder picker returned.
    /// </summary>
    public class FileAndFolderSelectionResult
    {
        internal FileAndFolderSelectionResult(bool fileOrFolderSelected, string path)
        {
            FileOrFolderSelected = fileOrFolderSelected;
            Path = path;
        }

        /// <summary>
        /// <see langword="false"/> when the user cancelled.
        /// </summary>
        public bool FileOrFolderSelected { get; }

        /// <summary>
        /// The chosen path; empty when nothing was chosen.
        /// </summary>
        public string Path { get; }
    }
}
