// Stand-in for Cybevel.Hardware.Devices.General.CameraRecord of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// A camera of the station, which makes an RLM or a PTM an RD-P.
    /// </summary>
    /// <param name="DetectorSerialNumber">The serial number of the RLM the camera is set up with
    /// as an RD-SP detector; null for a camera that works with any meter.</param>
    public record CameraRecord(string SerialNumber, string? DetectorSerialNumber);
}
