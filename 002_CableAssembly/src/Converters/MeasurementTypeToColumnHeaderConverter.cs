using CableAssembly.UI;
using Cybevel.TestPlanAutomation.TestPlans.Results;

namespace CableAssembly.Converters;

/// <summary>
/// Converter to convert a measurement type to a column header.
/// </summary>
internal class MeasurementTypeToColumnHeaderConverter
{
    /// <summary>
    /// Converts a measurement type to a ColumnHeader.
    /// </summary>
    /// <param name="value">The measurement type.</param>
    /// <param name="suppressRLSubscript">True to show return loss A/B without a subscript.</param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException">When the measurement type is not supported</exception>
    public ColumnHeader Convert(EMeasurementType value, bool suppressRLSubscript)
    {
        // This check runs before the switch, so with the flag set both RL A and RL B headers
        // become a plain "RL" with no subscript, while RL total keeps its subscript.
        if (suppressRLSubscript && (value == EMeasurementType.RLa || value == EMeasurementType.RLb))
        {
            return new("RL", "", "(dB)");
        }

        // Each header is made of name, subscript and unit; adding a new measurement type needs a
        // case here or the call throws.
        return value switch
        {
            EMeasurementType.IL => new ColumnHeader("IL", "", "(dB)"),
            EMeasurementType.Length => new ColumnHeader("Length", "", "(m)"),
            EMeasurementType.RLa => new ColumnHeader("RL", "a", "(dB)"),
            EMeasurementType.RLb => new ColumnHeader("RL", "b", "(dB)"),
            EMeasurementType.RLtotal => new ColumnHeader("RL", "total", "(dB)"),
            EMeasurementType.PolarityLength => new ColumnHeader("Length", "", "(m)"),
            _ => throw new NotImplementedException(),
        };
    }
}
