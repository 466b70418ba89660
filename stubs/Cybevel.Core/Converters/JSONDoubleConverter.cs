// Stand-in for Cybevel.Core.Converters.JSONDoubleConverter of the maker's core library.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.Core.Converters
{
    /// <summary>
    /// Writes doubles as JSON numbers, and NaN and the infinities (which JSON numbers cannot hold) as the strings
    /// "NaN", "Infinity" and "-Infinity"; reads both forms back. Readings use NaN for "no value".
    /// </summary>
    public class JSONDoubleConverter : JsonConverter<double>
    {
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                return double.Parse(reader.GetString()!, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return reader.GetDouble();
        }

        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
        {
            if (double.IsFinite(value))
            {
                writer.WriteNumberValue(value);
            }
            else
            {
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
