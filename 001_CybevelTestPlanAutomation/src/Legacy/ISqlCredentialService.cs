using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Legacy
{
    /// <summary>
    /// Interface for SQL user credential service.
    /// </summary>
    public interface ISqlCredentialService
    {
        /// <summary>
        /// Get credential as an asynchronous operation.
        /// </summary>
        /// <returns>SQL credential to authenticate with.</returns>
        public Task<SqlCredential> GetCredentialAsync();

        /// <summary>
        /// Change credential as an asynchronous operation.
        /// </summary>
        /// <param name="newCredential">New SQL credential.</param>
        public Task ChangeCredentialAsync(SqlCredential newCredential);

        /// <summary>
        /// Clear credential as an asynchronous operation.
        /// </summary>
        public Task ClearCredentialAsync();
    }
}
