/*
 * Converts the export results mode to and from the JSON strings "PassOnly" and "All". Read and
 * Write use the same two strings, so a written value reads back unchanged.
 */
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONExportResultsModeConverter : JsonConverter<EExportResultsMode>
    {
        public override EExportResultsMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Matching is case-sensitive, so "passonly" or "ALL" throws ArgumentException. A
            // non-string token fails earlier, in GetString.
            switch (json)
            {
                case "PassOnly":
                    return EExportResultsMode.PassOnly;
                case "All":
                    return EExportResultsMode.All;
                default:
                    throw new ArgumentException("Unsupported export results mode.");
            }
        }

        public override void Write(Utf8JsonWriter writer, EExportResultsMode value, JsonSerializerOptions options)
        {
            switch (value)
            {
                case EExportResultsMode.PassOnly:
                    writer.WriteStringValue("PassOnly");
                    break;
                case EExportResultsMode.All:
                    writer.WriteStringValue("All");
                    break;
                default:
                    // This is reached only by a value outside the two named members, such as a
                    // cast integer.
                    throw new NotImplementedException();
            }
        }
    }
}
