// Stand-in for Cybevel.Hardware.Exceptions.PolarityMappingFailedException of the maker's instrument library: the camera images.
using OpenCvSharp;

namespace Cybevel.Hardware.Exceptions
{
    public partial class PolarityMappingFailedException
    {
        /// <summary>
        /// What the RD-P's camera saw at each detector; the simulated instruments take no images.
        /// </summary>
        public IReadOnlyList<Mat> PolarityMappingDetectorImages { get; } = [];
    }
}
