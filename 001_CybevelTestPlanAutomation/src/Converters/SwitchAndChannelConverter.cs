/*
 * Maps test plan switch and channel pairs one to one onto the hardware layer's pair type, keeping
 * the order, switch index and channel unchanged.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.Hardware.Devices.Switching;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Converters
{
    class SwitchAndChannelConverter
    {
        public List<DeviceSwitchAndChannelPair> Convert(IEnumerable<SwitchAndChannelPair> switchAndChannelPairs)
        {
            return switchAndChannelPairs.Select(switchAndChannelPair => new DeviceSwitchAndChannelPair(switchAndChannelPair.SwitchIndex, switchAndChannelPair.Channel)).ToList();
        }
    }
}
