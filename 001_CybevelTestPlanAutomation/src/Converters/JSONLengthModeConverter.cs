/*
 * Reads the length mode from one of four assembly-length string tokens, each mapped to the enum
 * member with the same bound; for example, "ASSEMBLY_LENGTH__LT_500_M" becomes Lt500M.
 */
using Cybevel.Hardware.Devices.ReturnLoss;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONLengthModeConverter : JsonConverter<ELengthMode>
    {
        public override ELengthMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Tokens must match exactly. Anything else throws NotImplementedException rather than
            // ArgumentException, so a caller that catches only ArgumentException will not catch
            // it.
            switch (json)
            {
                case "ASSEMBLY_LENGTH__LT_100_M":
                    return ELengthMode.Lt100M;
                case "ASSEMBLY_LENGTH__LT_500_M":
                    return ELengthMode.Lt500M;
                case "ASSEMBLY_LENGTH__LT_1500_M":
                    return ELengthMode.Lt1500M;
                case "ASSEMBLY_LENGTH__LT_4000_M":
                    return ELengthMode.Lt4000M;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, ELengthMode value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
