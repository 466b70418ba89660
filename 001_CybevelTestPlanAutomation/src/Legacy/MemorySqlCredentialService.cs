using System;
using System.Data.SqlClient;
using System.Security;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>
    /// An implementation of <see cref="ISqlCredentialService"/> that stores and retrieves credentials only while an instance is
    /// in memory.
    /// </summary>
    /// <seealso cref="Cybevel.TestPlanAutomation.Legacy.ISqlCredentialService" />
    public class MemorySqlCredentialService : ISqlCredentialService, IDisposable
    {
        /// <summary>
        /// The stored credential.
        /// </summary>
        private SqlCredential credential;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemorySqlCredentialService"/> class.
        /// </summary>
        /// <param name="sqlCredential">The SQL credential.</param>
        public MemorySqlCredentialService(SqlCredential sqlCredential)
        {
            this.credential = sqlCredential;
        }

        /// <summary>
        /// Stores the given credential to be retrieved later.
        /// </summary>
        /// <param name="newCredential">The new credential to store.</param>
        public Task ChangeCredentialAsync(SqlCredential newCredential)
        {
            // The old password is disposed before it is replaced. Any reference still held to the
            // old credential now has a disposed SecureString.
            this.Dispose();
            this.credential = newCredential;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the stored credentials if any exist.
        /// </summary>
        /// <returns>The stored SQL credential if there is one; otherwise, <see langword="null" />.</returns>
        public Task<SqlCredential> GetCredentialAsync()
        {
            // Nothing is stored, either at construction or after clear or dispose. The result is
            // null, not an exception.
            if (this.credential == null)
            {
                return Task.FromResult<SqlCredential>(null);
            }

            // A copy is returned so that a caller disposing its credential cannot destroy the
            // stored password. The copy is made read-only because SqlCredential requires that.
            var pass = this.credential.Password.Copy();
            pass.MakeReadOnly();
            return Task.FromResult(new SqlCredential(this.credential.UserId, pass));
        }

        /// <summary>
        /// Clears the stored credentials if any exist.
        /// </summary>
        public Task ClearCredentialAsync()
        {
            this.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Performs tasks defined by associated with freeing, releasing, or redefining managed resources.
        /// </summary>
        public void Dispose()
        {
            // The null check makes repeated Dispose, Clear or Change calls harmless. The second
            // and later calls do nothing.
            if (this.credential != null)
            {
                this.credential.Password.Dispose();
                // The field is cleared after disposal, so GetCredentialAsync returns null and
                // never hands out a disposed password.
                this.credential = null;
            }
        }
    }
}
