// Stand-in for the instruments of the maker's instrument library: the range a simulated reading falls in.
namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// The range a simulated reading falls in.
    /// </summary>
    internal readonly record struct ValueRange(double Min, double Max)
    {
        /// <summary>
        /// A random value within the range.
        /// </summary>
        public double Next() => Min + Random.Shared.NextDouble() * (Max - Min);
    }
}
