// Stand-in for Cybevel.Core.WPF.Services.WindowsAPIFileAndFolderSelectionService of the maker's core library.
using Microsoft.Win32;
using Cybevel.Core.Presentation;

namespace Cybevel.Core.WPF.Services
{
    /// <summary>
    /// The Windows folder picker.
    /// </summary>
    public class WindowsAPIFileAndFolderSelectionService : IFileAndFolderSelectionService
    {
        public FileAndFolderSelectionResult SelectFolder(string title)
        {
            var dialog = new OpenFolderDialog { Title = title };
            return dialog.ShowDialog() == true
                ? new FileAndFolderSelectionResult(true, dialog.FolderName)
                : new FileAndFolderSelectionResult(false, string.Empty);
        }
    }
}
