/*
 * Deserializes an authentication response by scanning tokens up to the end of the current object:
 * a string value yields a successful response carrying that string, and a null value yields an
 * unsuccessful one with an empty string.
 */
using Cybevel.TestPlanAutomation.Servers;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    class JSONXNSAuthenticationResponseConverter : JsonConverter<XNSAuthenticationResponse>
    {
        public override XNSAuthenticationResponse Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            XNSAuthenticationResponse response = null;

            // Property names are not String tokens, so only values count; the last string or null
            // seen wins, and an object with neither returns null.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.String) response = new XNSAuthenticationResponse(true, reader.GetString());

                else if (reader.TokenType == JsonTokenType.Null) response = new XNSAuthenticationResponse(false, string.Empty);

                else if (reader.TokenType == JsonTokenType.EndObject) break;
            }

            return response;
        }

        public override void Write(Utf8JsonWriter writer, XNSAuthenticationResponse value, JsonSerializerOptions options)
        {
            throw new NotImplementedException();
        }
    }
}
