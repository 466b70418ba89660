/*
 * Declares the core operations a runner uses for image collection on an IRDP device: setting it
 * up, cleaning it up, and preparing output for a list of switch and channel pairs. Each operation
 * can be cancelled through its token.
 */
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Cybevel.TestPlanAutomation.Runners
{
    /// <summary>
    /// RDP Test Block Runner (image collection) Core operations
    /// </summary>
    internal interface IRDPCore
    {
        #region Initialization & Cleanup
        public Task InitializeImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken);
        public Task CleanupImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken);
        #endregion

        public Task PrepareOutputForImageCollectionAsync(IRDP rdp, List<SwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken);
    }
}
