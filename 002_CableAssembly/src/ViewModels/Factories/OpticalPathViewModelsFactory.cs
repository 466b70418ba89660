/*
 * Turns a map from fiber name to optical path into a list with one view model per fiber. From each
 * path it takes the channels of switches 0, 1 and 2 and the path's detector.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.ViewModels.Factories
{
    /// <summary>
    /// Optical Path View Models Factory
    /// </summary>
    internal class OpticalPathViewModelsFactory
    {
        /// <summary>
        /// Creats the optical path view models.
        /// </summary>
        /// <param name="fiberToOpticalPathMap">The fiber to optical path map.</param>
        /// <returns></returns>
        public IReadOnlyList<OpticalPathViewModel> CreateOpticalPathViewModels(Dictionary<string, FiberOpticalPath> fiberToOpticalPathMap)
        {
            return fiberToOpticalPathMap.Select(kvp =>
            {
                // Switch 0 is required: First throws InvalidOperationException when a path lacks
                // it, and that exception propagates out of ToList so no list is returned. Switches
                // 1 and 2 are optional; a missing one yields a null channel through the
                // null-conditional access.
                var outputChannel = kvp.Value.Switches.First(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 0).Channel;
                var switch1Channel = kvp.Value.Switches.FirstOrDefault(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 1)?.Channel;
                var switch2Channel = kvp.Value.Switches.FirstOrDefault(switchAndChannelPair => switchAndChannelPair.SwitchIndex == 2)?.Channel;
                return new OpticalPathViewModel(kvp.Key, outputChannel, switch1Channel, switch2Channel, kvp.Value.Detector);
            }).ToList();
        }
    }
}
