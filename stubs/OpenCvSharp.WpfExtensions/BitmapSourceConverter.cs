// Stand-in for OpenCvSharp.WpfExtensions.BitmapSourceConverter of the OpenCvSharp4.WpfExtensions package (not served).
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.WpfExtensions
{
    /// <summary>
    /// Converts OpenCV images to WPF bitmaps.
    /// </summary>
    public static class BitmapSourceConverter
    {
        /// <summary>
        /// Copies an 8-bit gray, BGR or BGRA image into a frozen bitmap (usable on any thread).
        /// </summary>
        public static BitmapSource ToBitmapSource(this Mat src)
        {
            ArgumentNullException.ThrowIfNull(src);
            PixelFormat format = src.Type() == MatType.CV_8UC1 ? PixelFormats.Gray8
                : src.Type() == MatType.CV_8UC3 ? PixelFormats.Bgr24
                : src.Type() == MatType.CV_8UC4 ? PixelFormats.Bgra32
                : throw new ArgumentException($"Only 8-bit images with 1, 3 or 4 channels can be converted, not {src.Type()}.", nameof(src));

            // The rows of a sub-image are not next to each other in memory: copy them together first.
            using Mat? copy = src.IsContinuous() ? null : src.Clone();
            Mat image = copy ?? src;
            int stride = (int)image.Step();
            BitmapSource bitmap = BitmapSource.Create(image.Width, image.Height, 96, 96, format, null, image.Data, stride * image.Height, stride);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
