// Stand-in for Cybevel.Hardware.Factories.ConverterFactory of the maker's instrument library.
using Cybevel.Hardware.Converters;

namespace Cybevel.Hardware.Factories
{
    /// <summary>
    /// Makes the instrument library's converters.
    /// </summary>
    public class ConverterFactory
    {
        public FiberTypeToStringConverter CreateFiberTypeToStringConverter() => new FiberTypeToStringConverter();
    }
}
