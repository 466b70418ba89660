/*
 * Converts termination types to and from "TERMINATION_TYPE__" string tokens. Read accepts five
 * tokens but Write emits only four, because the connector and not-specified tokens both read as
 * NotSpecified, which always writes back as the not-specified token.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONTerminationTypeConverter : JsonConverter<ETerminationType>
    {
        public override ETerminationType Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            switch (json)
            {
                // The connector option only exists in the config parameters - it is not available in the GUI.
                case "TERMINATION_TYPE__CONNECTOR":
                // So reading "TERMINATION_TYPE__CONNECTOR" and writing it again produces
                // "TERMINATION_TYPE__NOT_SPECIFIED".
                case "TERMINATION_TYPE__NOT_SPECIFIED":
                    return ETerminationType.NotSpecified;
                case "TERMINATION_TYPE__FLAT_CONNECTOR":
                    return ETerminationType.Flat;
                case "TERMINATION_TYPE__ANGLED_CONNECTOR":
                    return ETerminationType.Angled;
                case "TERMINATION_TYPE__BARE_FIBER":
                    return ETerminationType.BareFiber;
                default:
                    // Unknown tokens throw ArgumentException, and the message includes the token
                    // that was received.
                    throw new ArgumentException("Unsupported termination type: " + json);
            }
        }

        public override void Write(Utf8JsonWriter writer, ETerminationType value, JsonSerializerOptions options)
        {
            // Each token written here must be one that Read accepts, so that written values read
            // back as the same member.
            switch (value)
            {
                case ETerminationType.NotSpecified:
                    writer.WriteStringValue("TERMINATION_TYPE__NOT_SPECIFIED");
                    break;
                case ETerminationType.Flat:
                    writer.WriteStringValue("TERMINATION_TYPE__FLAT_CONNECTOR");
                    break;
                case ETerminationType.Angled:
                    writer.WriteStringValue("TERMINATION_TYPE__ANGLED_CONNECTOR");
                    break;
                case ETerminationType.BareFiber:
                    writer.WriteStringValue("TERMINATION_TYPE__BARE_FIBER");
                    break;
                default:
                    // Values outside the four named members throw ArgumentException with the value
                    // in the message.
                    throw new ArgumentException($"Unsupported termination type: {value}");
            }
        }
    }
}
