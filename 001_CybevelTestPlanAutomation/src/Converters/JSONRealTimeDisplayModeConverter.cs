/*
 * Converts the real-time display mode to and from three "REAL_TIME_DISPLAY__" string tokens. Read
 * and Write use the same tokens, so each of Full, Fast and Disabled survives a round trip.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONRealTimeDisplayModeConverter : JsonConverter<ERealTimeDisplayMode>
    {
        public override ERealTimeDisplayMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Unknown or differently cased strings throw ArgumentException. Non-string tokens fail
            // in GetString before the switch is reached.
            switch (json)
            {
                case "REAL_TIME_DISPLAY__FULL":
                    return ERealTimeDisplayMode.Full;
                case "REAL_TIME_DISPLAY__FAST":
                    return ERealTimeDisplayMode.Fast;
                // The token ends in "DISABLE" while the member is named Disabled; the two
                // spellings must stay paired both here and in Write.
                case "REAL_TIME_DISPLAY__DISABLE":
                    return ERealTimeDisplayMode.Disabled;
                default:
                    throw new ArgumentException("Unsupported real-time display mode.");
            }
        }

        public override void Write(Utf8JsonWriter writer, ERealTimeDisplayMode value, JsonSerializerOptions options)
        {
            switch (value)
            {
                case ERealTimeDisplayMode.Full:
                    writer.WriteStringValue("REAL_TIME_DISPLAY__FULL");
                    break;
                case ERealTimeDisplayMode.Fast:
                    writer.WriteStringValue("REAL_TIME_DISPLAY__FAST");
                    break;
                case ERealTimeDisplayMode.Disabled:
                    writer.WriteStringValue("REAL_TIME_DISPLAY__DISABLE");
                    break;
                default:
                    // This is reached only by values outside the three named members, such as a
                    // cast integer.
                    throw new NotImplementedException();
            }
        }
    }
}
