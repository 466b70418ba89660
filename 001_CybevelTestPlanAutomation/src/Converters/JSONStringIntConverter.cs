/*
 * Lets a string property hold either a JSON string or a JSON integer: reading turns 42 into "42",
 * and writing emits strings that look like integers as numbers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONStringIntConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.String:
                    return reader.GetString()!;
                case JsonTokenType.Number:
                    // GetInt32 accepts only integers that fit in an int, so 1.5 throws. Null,
                    // boolean and other tokens reach the exception below.
                    return reader.GetInt32().ToString();
            }
            throw new System.NotImplementedException();
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            // int.TryParse also accepts "007", which is then written as 7, so leading zeros are
            // lost.
            if(int.TryParse(value, out int result))
            {
                writer.WriteNumberValue(result);
            } 
            else
            {
                writer.WriteStringValue(value);
            }
        }
    }
}
