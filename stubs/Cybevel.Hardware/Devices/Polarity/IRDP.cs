// Stand-in for Cybevel.Hardware.Devices.Polarity.IRDP of the maker's instrument library.
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Devices.Polarity
{
    /// <summary>
    /// RD-P: a polarity instrument that lights each fiber through its first subdevice (a PTM or
    /// an RLM with switches), collects the output image and works out the mapping itself.
    /// </summary>
    public interface IRDP : ICompositeDevice, IPTM
    {
        /// <summary>
        /// The laser wavelength used for mapping, in nm.
        /// </summary>
        int Wavelength { get; }

        void SetMappingMode(EMappingMode mappingMode);

        void SetMappingSensitivity(EMappingSensitivity sensitivity);

        /// <summary>
        /// Loss to compensate for, in dB.
        /// </summary>
        Task SetLossCompensationAsync(double lossCompensation);

        /// <summary>
        /// Starts a mapping session over the given cables; cable indexes count from 1 in this
        /// order.
        /// </summary>
        Task StartMappingPolarityAsync(IEnumerable<CableInformation> cables);

        Task EndMappingPolarityAsync();

        bool GetMappingInProgress();

        /// <summary>
        /// Collects the output image of one lit fiber (numbered from 1 within its cable).
        /// </summary>
        Task CollectOutputMappingDataAsync(int cableIndex, int fiberNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Works out the mapping of one cable from the collected images: entry n is the detector
        /// fiber n + 1 of the cable reaches, null for none.
        /// </summary>
        /// <exception cref="Exceptions.PolarityMappingFailedException">The fibers could not be mapped.</exception>
        IReadOnlyList<int?> ProcessMappingData(int cableIndex, IEnumerable<int?> expectedMapping);

        void ClearOutputMappingData();

        void Uninitialize(bool disposing);

        void Dispose(bool disposing);
    }
}
