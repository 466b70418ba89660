/*
 * Reads the return-loss mode from the JSON strings "FAST" and "STANDARD", mapping them to Fast and
 * Standard.
 */
using Cybevel.Hardware.Devices.ReturnLoss;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONRLModeConverter : JsonConverter<ERLMode>
    {
        public override ERLMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Only these upper-case strings are accepted; "fast" or any other text throws
            // NotImplementedException.
            switch (json)
            {
                case "FAST":
                    return ERLMode.Fast;
                case "STANDARD":
                    return ERLMode.Standard;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, ERLMode value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
