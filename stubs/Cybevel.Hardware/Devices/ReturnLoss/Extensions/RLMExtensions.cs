// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.Extensions.RLMExtensions of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Devices.ReturnLoss.Extensions
{
    public static class RLMExtensions
    {
        /// <summary>
        /// Whether the meter is a multimode RLM-100, which takes its RL reference through the
        /// peak height.
        /// </summary>
        public static bool IsMultimodeRLM100(this IRLM rlm)
        {
            return rlm.Name == nameof(ERLMModel.RLM100) && rlm.Fiber.FiberType == EFiberType.MM;
        }
    }
}
