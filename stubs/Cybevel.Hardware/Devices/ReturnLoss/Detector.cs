// Stand-in for the RLM detector description of the maker's instrument library.
namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// A detector of an RLM, numbered from 1.
    /// </summary>
    public record Detector(int Index);
}
