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
        public IReadOnlyList<OpticalPathViewModel> CreatOpticalPathViewModels(Dictionary<string, FiberOpticalPath> fiberToOpticalPathMap)
        {
            // One view model per dictionary entry, keyed by fiber name.
            return fiberToOpticalPathMap.Select(kvp =>
            {
                // Switch index 0 is required; a path without it makes First throw. Indexes 1 and 2
                // are optional and become null.
                var osx1Channel = kvp.Value.Switches.First(swithcAndChannelPair => swithcAndChannelPair.SwitchIndex == 0).Channel;
                var osx2Channel = kvp.Value.Switches.FirstOrDefault(swithcAndChannelPair => swithcAndChannelPair.SwitchIndex == 1)?.Channel;
                var osx3Channel = kvp.Value.Switches.FirstOrDefault(swithcAndChannelPair => swithcAndChannelPair.SwitchIndex == 2)?.Channel;
                return new OpticalPathViewModel(kvp.Key, osx1Channel, osx2Channel, osx3Channel, kvp.Value.Detector);
            }).ToList();
        }
    }
}
