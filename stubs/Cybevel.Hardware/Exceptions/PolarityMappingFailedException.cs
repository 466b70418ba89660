// Stand-in for Cybevel.Hardware.Exceptions.PolarityMappingFailedException of the maker's instrument library.
namespace Cybevel.Hardware.Exceptions
{
    /// <summary>
    /// A polarity instrument could not map the fibers; trying again does not help.
    /// </summary>
    public partial class PolarityMappingFailedException : Exception
    {
        public PolarityMappingFailedException(string message)
            : base(message)
        {
        }
    }
}
