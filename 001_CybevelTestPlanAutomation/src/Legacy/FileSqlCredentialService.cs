using Cybevel.Core.Security;
using System.Data.SqlClient;
using System.Net;
using System.Security;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>
    /// An implementation of <see cref="ISqlCredentialService"/>, which loads credentials from a file.
    /// </summary>
    /// <seealso cref="Cybevel.TestPlanAutomation.Legacy.ISqlCredentialService" />
    public class FileSqlCredentialService : ISqlCredentialService
    {
        private readonly FileCredentialService fileCredentialService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSqlCredentialService"/> class.
        /// </summary>
        /// <param name="path">The path to save and load the credential file from.</param>
        public FileSqlCredentialService(string path)
        {
            this.fileCredentialService = new FileCredentialService(path);
        }

        /// <summary>
        /// Stores the given credential to be persistent between runs.
        /// </summary>
        /// <param name="newCredential">The new credential to store.</param>
        public Task ChangeCredentialAsync(SqlCredential newCredential)
        {
            // A null newCredential throws NullReferenceException here. The file store receives a
            // NetworkCredential built from the SQL user ID and password.
            return this.fileCredentialService.ChangeCredentialAsync(new NetworkCredential(newCredential.UserId, newCredential.Password));
        }

        /// <summary>
        /// Clears the stored credentials if any exist.
        /// </summary>
        public Task ClearCredentialAsync()
        {
            return this.fileCredentialService.ClearCredential();
        }

        /// <summary>
        /// Returns the stored credentials if any exist.
        /// </summary>
        /// <returns>The stored SQL credential if there is one; otherwise, <see langword="null" />.</returns>
        public async Task<SqlCredential> GetCredentialAsync()
        {
            var nc = await this.fileCredentialService.GetCredentialAsync();
            SecureString pass = nc.SecurePassword;
            // SqlCredential rejects a password SecureString that is not read-only. Without this
            // call the constructor below throws ArgumentException.
            pass.MakeReadOnly();
            return new SqlCredential(nc.UserName, pass);
        }
    }
}
