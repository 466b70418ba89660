using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Servers
{
    /// <summary>
    /// Represents the internal XNS interface.
    /// </summary>
    internal interface IInternalXNS : IXNS
    {
        #region Methods

        /// <summary>
        /// Sends the RL/IL results to the server.
        /// </summary>
        /// <param name="serverRLMResults">Server Results for RLM device.</param>
        public Task SendServerRLMResults(ServerRLMResults serverRLMResults);

        /// <summary>
        /// Sends the polarity results to the server.
        /// </summary>
        /// <param name="serverPolarityResults">Server polarity results.</param>
        public Task SendServerPolarityResults(ServerPolarityResults serverPolarityResults);
        #endregion
    }
}
