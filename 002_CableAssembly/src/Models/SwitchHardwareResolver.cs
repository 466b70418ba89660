/*
 * Checks whether a return-loss meter's switches cover every switch channel used by a test block's
 * optical paths, and reports the first shortfall as a localized message. All switch-and-channel
 * pairs from the first procedure's fiber-to-optical-path map are grouped by switch index. Each
 * group is compared with the meter switch of the same index. The per-group results are evaluated
 * lazily and stop at the first failure.
 */
using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Linq;

namespace CableAssembly.Models
{
    internal class SwitchHardwareResolver
    {
        private readonly ICatalogProvider catalogProvider;

        public SwitchHardwareResolver(ICatalogProvider catalogProvider)
        {
            this.catalogProvider = catalogProvider;
        }

        /// <summary>
        /// An empty map yields no groups and so returns the overall success message. Groups are
        /// checked in the order they first appear, and the first failing group decides the result;
        /// the map itself must not be null.
        /// </summary>
        public CanDeviceRunTestBlockDetails RLMHasTestBlockSwitchesWithDetails(IRLM rlm, TestBlock testBlock, string deviceName)
        {
            return testBlock.Specification.Procedures[0].FiberToOpticalPathMap.Values
                .SelectMany(opticalPath => opticalPath.Switches)
                .GroupBy(switchAndChannelPair => switchAndChannelPair.SwitchIndex)
                .Select(switchGrouping =>
                {
                    // Null when the meter has no switch with this index.
                    var rlmSwitch = rlm.Switches.FirstOrDefault(rlmSwitch => rlmSwitch.Index == switchGrouping.Key);
                    // The highest channel used on a switch is its requirement: switch 2 used on
                    // channels 3 and 8 needs 8, so a 6-channel switch 2 fails.
                    var maxChannel = switchGrouping.Select(switchAndChannelPair => switchAndChannelPair.Channel).Max();
                    // Switch index 0 used only on channel 1 passes even without a matching meter
                    // switch. This matches the null case below, which counts one output for index
                    // 0.
                    if (switchGrouping.Key == 0 && maxChannel == 1)
                    {
                        return new CanDeviceRunTestBlockDetails(rlm,
                            true,
                            catalogProvider.CurrentCatalog.GetString("The {0} has enough outputs.", deviceName));
                    }
                    if (rlmSwitch == null)
                    {
                        // For index 0 a missing switch is reported as too few outputs, while for
                        // any other index it is reported as a missing switch.
                        if (switchGrouping.Key == 0)
                        {
                            return new CanDeviceRunTestBlockDetails(rlm,
                                false,
                                catalogProvider.CurrentCatalog.GetString("The {0} does not have enough outputs. The test block requires {1}. The meter has 1.",
                                    deviceName,
                                    maxChannel));
                        }
                        return new CanDeviceRunTestBlockDetails(rlm,
                            false,
                            catalogProvider.CurrentCatalog.GetString("The {0} has no switch {1}.", deviceName, switchGrouping.Key));
                    }
                    else if (maxChannel > rlmSwitch.NumberOfChannels)
                    {
                        // Index 0 is worded as meter outputs, other indexes as a switch's
                        // channels; the numbers reported are the same.
                        if (switchGrouping.Key == 0)
                        {
                            return new CanDeviceRunTestBlockDetails(rlm,
                                false,
                                catalogProvider.CurrentCatalog.GetString("The {0} does not have enough outputs. The test block requires {1}. The meter has {2}.",
                                    deviceName,
                                    maxChannel,
                                    rlmSwitch.NumberOfChannels));
                        }
                        return new CanDeviceRunTestBlockDetails(rlm,
                            false,
                            catalogProvider.CurrentCatalog.GetString("The {0} switch {1} does not have enough channels. The test block requires {2}. The switch has {3}.",
                                deviceName,
                                switchGrouping.Key,
                                maxChannel,
                                rlmSwitch.NumberOfChannels));
                    }
                    else
                    {
                        // Here maxChannel is within the switch's channel count.
                        if (switchGrouping.Key == 0)
                        {
                            return new CanDeviceRunTestBlockDetails(rlm,
                                true,
                                catalogProvider.CurrentCatalog.GetString("The {0} has enough outputs.", deviceName));
                        }
                        return new CanDeviceRunTestBlockDetails(rlm,
                            true,
                            catalogProvider.CurrentCatalog.GetString("The {0} switch {1} has enough channels.", deviceName, switchGrouping.Key));
                    }
                })
                .FirstOrDefault(details => !details.DeviceCanRunTestBlock) ?? new CanDeviceRunTestBlockDetails(rlm,
                    true,
                    catalogProvider.CurrentCatalog.GetString("The {0} has the outputs and switches to run the test block.", deviceName));
        }
    }
}
