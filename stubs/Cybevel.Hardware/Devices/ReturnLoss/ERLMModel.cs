// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.ERLMModel of the maker's instrument library.
namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// RLM model; it is the meter's <c>Name</c>.
    /// </summary>
    public enum ERLMModel
    {
        RLM100,
        RF460
    }
}
