// Stand-in for Cybevel.Hardware.Devices.InsertionLoss.IInsertionLossMeter of the maker's instrument library.
namespace Cybevel.Hardware.Devices.InsertionLoss
{
    /// <summary>
    /// A meter that reads insertion loss (dB) at a detector and wavelength (nm).
    /// </summary>
    public interface IInsertionLossMeter
    {
        Task<double> ReadILAsync(int detector, int wavelength, CancellationToken cancellationToken);

        /// <summary>
        /// Measures the loss of the reference path and returns it; with
        /// <paramref name="storeReference"/> the meter keeps it as its IL reference.
        /// </summary>
        Task<double> ReferenceILAsync(int detector, int wavelength, bool storeReference, CancellationToken cancellationToken);
    }
}
