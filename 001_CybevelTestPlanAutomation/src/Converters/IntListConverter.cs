/*
 * Reads a JSON array whose items may be numbers or numeric strings into a list of ints, so [1,
 * "2", 3] becomes [1, 2, 3].
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class IntListConverter : JsonConverter<List<int>>
    {
        public override List<int> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            List<int> intList = new List<int>();

            // Scanning starts after the current token and stops at the first EndArray or
            // EndObject, which leaves the reader on the value's last token as the serializer
            // requires. Tokens of other kinds are skipped.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.String)
                {
                    // int.Parse throws on text that isn't an int, such as "abc" or "99999999999".
                    intList.Add(int.Parse(reader.GetString()!));
                }
                else if (reader.TokenType == JsonTokenType.Number)
                {
                    intList.Add(reader.GetInt32());
                }
                else if (reader.TokenType == JsonTokenType.EndArray || reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            return intList;
        }

        public override void Write(Utf8JsonWriter writer, List<int> value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
