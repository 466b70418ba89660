// Stand-in for Cybevel.Core.Security.FilePasswordServiceFactory of the maker's core library.
namespace Cybevel.Core.Security
{
    /// <summary>
    /// Makes password services that keep the password in a file.
    /// </summary>
    public class FilePasswordServiceFactory
    {
        /// <param name="path">The file; its folder is created when a password is first saved.</param>
        public IPasswordService CreateFilePasswordService(string path)
        {
            return new FilePasswordService(new FileCredentialService(path));
        }
    }
}
