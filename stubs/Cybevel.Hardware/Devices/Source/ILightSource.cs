// Stand-in for the light-source interface in Cybevel.Hardware.Devices.Source of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Source
{
    /// <summary>
    /// An instrument with a laser (the RLM's sources, the PTM's visual fault locator).
    /// </summary>
    public interface ILightSource
    {
        Task TurnOffLaserAsync(CancellationToken cancellationToken);
    }
}
