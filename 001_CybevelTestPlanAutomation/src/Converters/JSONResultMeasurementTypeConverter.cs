/*
 * Converts result measurement types to and from lower-case JSON strings. Read and Write share the
 * five strings rl, il, rltotal, iltotal and length, so every named member round-trips.
 */
using Cybevel.TestPlanAutomation.Results;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONResultMeasurementTypeConverter : JsonConverter<EResultMeasurementType>
    {
        public override EResultMeasurementType Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // These keys differ from the measurement converter's "rlt" key for RLtotal, so the
            // strings of the two converters are not interchangeable: "rlt" here throws
            // NotImplementedException.
            switch (json)
            {
                case "rl":
                    return EResultMeasurementType.RL;
                case "il":
                    return EResultMeasurementType.IL;
                case "rltotal":
                    return EResultMeasurementType.RLtotal;
                case "iltotal":
                    return EResultMeasurementType.ILtotal;
                case "length":
                    return EResultMeasurementType.Length;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, EResultMeasurementType value, JsonSerializerOptions options)
        {
            // Each case must write the exact string that Read expects; a mismatch would make a
            // written result fail to read back.
            switch (value)
            {
                case EResultMeasurementType.RL:
                    writer.WriteStringValue("rl");
                    break;
                case EResultMeasurementType.IL:
                    writer.WriteStringValue("il");
                    break;
                case EResultMeasurementType.RLtotal:
                    writer.WriteStringValue("rltotal");
                    break;
                case EResultMeasurementType.ILtotal:
                    writer.WriteStringValue("iltotal");
                    break;
                case EResultMeasurementType.Length:
                    writer.WriteStringValue("length");
                    break;
                default:
                    // This is reached only by a value outside the five named members, such as a
                    // cast integer.
                    throw new System.NotImplementedException();
            }
        }
    }
}
