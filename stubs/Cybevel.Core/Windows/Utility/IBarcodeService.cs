// Stand-in for Cybevel.Core.Utility.IBarcodeService of the maker's core library.
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Reads a keyboard-wedge barcode scanner from the typed characters and sends each scanned code as a
    /// <see cref="Messages.BarcodeScannedMessage"/>.
    /// </summary>
    public interface IBarcodeService
    {
        /// <summary>
        /// A scan is being typed: characters are arriving faster than a person types.
        /// </summary>
        bool ScanningBarcode { get; }

        /// <summary>
        /// Takes the next typed character.
        /// </summary>
        void Input(char c);
    }
}
