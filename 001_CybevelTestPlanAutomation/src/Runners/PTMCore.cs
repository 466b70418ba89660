/*
 * Drives image collection on an RDP through its first subdevice, taken as an IPTM. Initialization
 * puts the device in local interaction mode. Each output preparation turns on VFL mode on one
 * channel. Cleanup turns the laser off and restores remote mode, so the three calls bracket a
 * collection in that order.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    internal class PTMCore : IRDPCore
    {
        #region Public Constructors

        public PTMCore()
        {
        }

        #endregion Public Constructors

        #region IRDPCore Methods

        public async Task InitializeImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken)
        {
            var ptm = GetPTMFromRDP(rdp);
            await ptm.SetInteractionModeAsync(EInteractionMode.Local);
        }

        public async Task PrepareOutputForImageCollectionAsync(IRDP rdp, System.Collections.Generic.List<SwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken)
        {
            // Only the first pair's channel is used, and its switch index is ignored.
            // CancellationToken.None is passed, so the caller's token does not reach this call.
            await GetPTMFromRDP(rdp).TurnOnVFLModeAsync(switchAndChannelPairs.FirstOrDefault().Channel, CancellationToken.None);
        }

        public async Task CleanupImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken)
        {
            var ptm = GetPTMFromRDP(rdp);
            await ptm.TurnOffLaserAsync(cancellationToken);
            await ptm.SetInteractionModeAsync(EInteractionMode.Remote);
        }

        private IPTM GetPTMFromRDP(IRDP rdp)
        {
            // The as cast yields null when there are no subdevices or when the first one is not an
            // IPTM.
            return rdp.Subdevices.FirstOrDefault() as IPTM;
        }

        #endregion IRDPCore Methods
    }
}
