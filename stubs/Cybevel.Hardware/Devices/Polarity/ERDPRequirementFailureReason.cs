// Stand-in for Cybevel.Hardware.Devices.Polarity.ERDPRequirementFailureReason of the maker's instrument library.
namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// Why an RLM cannot be made an RD-P.
    /// </summary>
    public enum ERDPRequirementFailureReason
    {
        /// <summary>No camera is free for it or set up for it.</summary>
        NoCamera,

        /// <summary>RD-Ps are made for single-mode and multimode meters only.</summary>
        UnsupportedFiberType,

        /// <summary>It has no laser to light the fibers with.</summary>
        NoWavelength
    }
}
