// Stand-in for Cybevel.Hardware.Devices.Polarity.IRDSP of the maker's instrument library.
using Cybevel.Hardware.Devices.ReturnLoss;

namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// RD-SP: one instrument that measures IL/RL and maps polarity in the same pass.
    /// </summary>
    public interface IRDSP : IRLM, IRDP
    {
        bool GetOutputMappingDataCollected(int cableIndex, int fiberNumber);
    }
}
