// Stand-in for Cybevel.Hardware.Exceptions.AmbientLightDetectedException of the maker's instrument library.
using OpenCvSharp;

namespace Cybevel.Hardware.Exceptions
{
    /// <summary>
    /// An RD-P's camera saw light that no fiber gave; the image shows it.
    /// </summary>
    public class AmbientLightDetectedException : Exception
    {
        public AmbientLightDetectedException(string message, Mat ambientLightImage)
            : base(message)
        {
            AmbientLightImage = ambientLightImage;
        }

        public Mat AmbientLightImage { get; }
    }
}
