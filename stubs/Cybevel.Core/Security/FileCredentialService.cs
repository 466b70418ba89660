// Stand-in for Cybevel.Core.Security.FileCredentialService of the maker's core library.
using System.IO;
using System.Net;
using System.Text.Json;

namespace Cybevel.Core.Security
{
    /// <summary>
    /// Keeps one network credential in a JSON file. The password is stored as plain text: the Windows data
    /// protection API is not available on every platform this runs on, so the file must be protected by its location.
    /// </summary>
    public class FileCredentialService
    {
        private readonly string path;

        /// <param name="path">The file to save the credential in; its folder is created on the first save.</param>
        public FileCredentialService(string path)
        {
            this.path = path;
        }

        /// <returns>The saved credential, or <see langword="null"/> when none has been saved.</returns>
        public async Task<NetworkCredential?> GetCredentialAsync()
        {
            if (!File.Exists(path))
            {
                return null;
            }

            await using FileStream stream = File.OpenRead(path);
            StoredCredential? stored = await JsonSerializer.DeserializeAsync<StoredCredential>(stream);
            return stored is null ? null : new NetworkCredential(stored.UserName, stored.Password);
        }

        /// <summary>
        /// Replaces the saved credential with <paramref name="credential"/>.
        /// </summary>
        public async Task ChangeCredentialAsync(NetworkCredential credential)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            await using FileStream stream = File.Create(path);
            await JsonSerializer.SerializeAsync(stream, new StoredCredential(credential.UserName, credential.Password));
        }

        /// <summary>
        /// Deletes the saved credential, if any.
        /// </summary>
        public Task ClearCredential()
        {
            File.Delete(path);
            return Task.CompletedTask;
        }

        private sealed record StoredCredential(string UserName, string Password);
    }
}
