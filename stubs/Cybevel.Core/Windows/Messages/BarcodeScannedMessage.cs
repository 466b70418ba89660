// Stand-in for Cybevel.Core.Messages.BarcodeScannedMessage of the maker's core library.
namespace Cybevel.Core.Messages
{
    /// <summary>
    /// Sent through the messenger by the barcode service when a scanner has typed a whole code.
    /// </summary>
    public class BarcodeScannedMessage
    {
        internal BarcodeScannedMessage(string barcode)
        {
            Barcode = barcode;
        }

        public string Barcode { get; }
    }
}
