/*
 * Drives a return-loss device, taken as the first subdevice of an IRDP, through an
 * image-collection cycle. Initialization switches it to real-time interaction and turns the laser
 * on at the RDP's wavelength. Preparation moves its switches to the requested channels, sent as
 * one batch after conversion by SwitchAndChannelConverter. Cleanup turns the laser off before
 * restoring normal interaction mode.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Source;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal class RLMCore : IRDPCore
    {
        private readonly SwitchAndChannelConverter switchAndChannelConverter;

        public RLMCore()
        {
            switchAndChannelConverter = new SwitchAndChannelConverter();
        }

        public async Task ChangeSwitchChannels(IRLM rlm, List<SwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken)
        {
            // Null when no pair targets switch index 0 at channel 1; the first match wins if
            // several do.
            var switchPairChannelOne = switchAndChannelPairs.FirstOrDefault(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 0 && switchAndChannelPair.Channel == 1);

            // On a single-output device, the switch 0 / channel 1 pair is left out of the batch.
            // For example, pairs {(0,1), (1,3)} send only (1,3), and a lone (0,1) sends nothing.
            if (rlm.NumberOfOutputs == 1 && switchPairChannelOne != null)
            {
                // Except keeps set semantics, so duplicate remaining pairs are also collapsed to
                // one before conversion.
                var remainingSwitches = switchAndChannelPairs.Except(new List<SwitchAndChannelPair>() { switchPairChannelOne });
                if (remainingSwitches.Any())
                {
                    await rlm.ChangeMultipleSwitchesChannelsAsync(switchAndChannelConverter.Convert(remainingSwitches), cancellationToken);
                }
            }
            else
            {
                // Multi-output devices, or lists without the switch 0 / channel 1 pair, are passed
                // through whole.
                await rlm.ChangeMultipleSwitchesChannelsAsync(switchAndChannelConverter.Convert(switchAndChannelPairs), cancellationToken);
            }
        }

        public async Task InitializeImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken)
        {
            var rlm = GetRLMFromRDP(rdp);

            await rlm.SetInteractionModeAsync(EInteractionMode.RealTime);
            await rlm.TurnOnLaserAsync(rdp.Wavelength, cancellationToken);
        }

        public async Task PrepareOutputForImageCollectionAsync(IRDP rdp, List<SwitchAndChannelPair> switchAndChannelPairs, CancellationToken cancellationToken)
        {
            var rlm = GetRLMFromRDP(rdp);
            await ChangeSwitchChannels(rlm, switchAndChannelPairs, cancellationToken);
        }

        public async Task CleanupImageCollectionAsync(IRDP rdp, CancellationToken cancellationToken)
        {
            var rlm = GetRLMFromRDP(rdp);

            await rlm.TurnOffLaserAsync(cancellationToken);
            await rlm.SetInteractionModeAsync(EInteractionMode.Normal);
        }

        /// <summary>
        /// Yields null when the RDP has no subdevices or its first one is not an IRLM; the callers
        /// use the result without checking.
        /// </summary>
        private IRLM GetRLMFromRDP(IRDP rdp) => rdp.Subdevices.FirstOrDefault() as IRLM;
    }
}
