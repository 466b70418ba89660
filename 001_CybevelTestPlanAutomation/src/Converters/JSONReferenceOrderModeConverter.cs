/*
 * Reads the reference order mode from the JSON strings "Channel" and "testType", mapping them to
 * Channel and TestType.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONReferenceOrderModeConverter : JsonConverter<EReferenceOrderMode>
    {
        public override EReferenceOrderMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // The two tokens are cased differently, and matching is exact, so "channel" or
            // "TestType" throws NotImplementedException.
            switch (json)
            {
                case "Channel":
                    return EReferenceOrderMode.Channel;
                case "testType":
                    return EReferenceOrderMode.TestType;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, EReferenceOrderMode value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
