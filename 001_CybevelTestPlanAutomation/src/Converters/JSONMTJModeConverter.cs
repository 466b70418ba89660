/*
 * Reads the MTJ mode from a JSON string token. The four "TJ_TYPE__" tokens map one to one onto
 * Measure, Manual, Auto and UserInput.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONMTJModeConverter : JsonConverter<EMTJMode>
    {
        public override EMTJMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Any other string, including a different letter case, throws ArgumentException. A
            // non-string token fails earlier, in GetString.
            switch (json)
            {
                case "TJ_TYPE__MEASURE":
                    return EMTJMode.Measure;
                case "TJ_TYPE__MANUAL":
                    return EMTJMode.Manual;
                case "TJ_TYPE__AUTO":
                    return EMTJMode.Auto;
                case "TJ_TYPE__USER_INPUT":
                    return EMTJMode.UserInput;
                default:
                    throw new ArgumentException("Unsupported MTJ mode.");
            }
        }

        public override void Write(Utf8JsonWriter writer, EMTJMode value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
