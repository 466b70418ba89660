// Stand-in for Cybevel.Hardware.Devices.ReturnLoss.ERLMode of the maker's instrument library.
namespace Cybevel.Hardware.Devices.ReturnLoss
{
    /// <summary>
    /// How the RLM measures RL. The app's spellings are aliases.
    /// </summary>
    public enum ERLMode
    {
        Fast,
        Standard,
        Multireflection,
        Irregular,
        Single,
        SuperFastMode = Fast,
        StandardMode = Standard
    }
}
