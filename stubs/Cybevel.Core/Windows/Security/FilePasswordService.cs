// Helper of the Cybevel.Core stand-in: the file-backed IPasswordService that FilePasswordServiceFactory makes.
namespace Cybevel.Core.Security
{
    /// <summary>
    /// Keeps the password in a <see cref="FileCredentialService"/> file.
    /// </summary>
    internal class FilePasswordService : IPasswordService
    {
        public FilePasswordService(FileCredentialService credentialService)
        {
            CredentialService = credentialService;
        }

        public FileCredentialService CredentialService { get; }
    }
}
