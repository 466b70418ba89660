// Stand-in for Cybevel.Hardware.AssemblyResolvers.VisaResolver of the maker's instrument library.
namespace Cybevel.Hardware.AssemblyResolvers
{
    /// <summary>
    /// Finds the VISA driver's .NET assemblies when they are loaded. The stand-in's instruments
    /// need no VISA driver, so it has nothing to find.
    /// </summary>
    public static class VisaResolver
    {
        /// <summary>
        /// Registers nothing.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
