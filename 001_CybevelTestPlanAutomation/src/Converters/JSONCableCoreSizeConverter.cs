/*
 * Reads a cable core size from a JSON string by handing it to
 * CableCoreSizeToStringConverter.ConvertBack, so the accepted tokens are exactly the ones that
 * converter defines.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONCableCoreSizeConverter : JsonConverter<ECableCoreSize>
    {
        private readonly CableCoreSizeToStringConverter cableCoreSizeToStringConverter;

        public JSONCableCoreSizeConverter()
        {
            cableCoreSizeToStringConverter = new();
        }

        public override ECableCoreSize Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // An unknown token throws ArgumentException from ConvertBack. A non-string token makes
            // GetString throw before that.
            return cableCoreSizeToStringConverter.ConvertBack(json);
        }

        public override void Write(Utf8JsonWriter writer, ECableCoreSize value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
