// Stand-in for Cybevel.Hardware.Devices.General.QueryResponsePair of the maker's instrument library.
namespace Cybevel.Hardware.Devices.General
{
    /// <summary>
    /// A reply a simulated instrument gives to one exact command line.
    /// </summary>
    public record QueryResponsePair(string Query, string Response);
}
