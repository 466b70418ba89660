// Stand-in for Cybevel.Hardware.Devices.Polarity.ERDSPSystemHardwareRequirementsFailureReason of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// Why the station's RD-SP cameras are not set up right.
    /// </summary>
    public enum ERDSPSystemHardwareRequirementsFailureReason
    {
        /// <summary>A camera set up for an RD-SP detector whose RLM is not an RD-SP detector.</summary>
        CameraWithoutDetector
    }
}
