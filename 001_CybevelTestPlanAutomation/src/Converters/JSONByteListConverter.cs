/*
 * Reads a JSON array of byte values, given as numbers or numeric strings, into a list, so ["7",
 * 255] becomes [7, 255].
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONByteListConverter : JsonConverter<List<byte>>
    {
        public override List<byte> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            List<byte> byteList = new List<byte>();

            // The loop ends at the first EndArray or EndObject, leaving the reader on the value's
            // last token. Tokens of other kinds are ignored.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.String)
                {
                    // Values outside 0 to 255, such as "256" or 300, throw instead of wrapping.
                    byteList.Add(byte.Parse(reader.GetString()!));
                }
                else if (reader.TokenType == JsonTokenType.Number)
                {
                    byteList.Add(reader.GetByte());
                }
                else if (reader.TokenType == JsonTokenType.EndArray || reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
            }

            return byteList;
        }

        public override void Write(Utf8JsonWriter writer, List<byte> value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
