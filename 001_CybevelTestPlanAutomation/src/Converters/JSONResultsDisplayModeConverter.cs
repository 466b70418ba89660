/*
 * Reads the results display mode from "RESULTS__FULL" or "RESULTS__PASS_FAIL_ONLY", giving Full or
 * PassFailOnly.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class JSONResultsDisplayModeConverter : JsonConverter<EResultsDisplayMode>
    {
        public override EResultsDisplayMode Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            string json = reader.GetString()!;
            // Matching is exact and case-sensitive, so any other string throws
            // NotImplementedException. A non-string token fails earlier, in GetString.
            switch (json)
            {
                case "RESULTS__FULL":
                    return EResultsDisplayMode.Full;
                case "RESULTS__PASS_FAIL_ONLY":
                    return EResultsDisplayMode.PassFailOnly;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, EResultsDisplayMode value, JsonSerializerOptions options)
        {
            throw new System.NotImplementedException();
        }
    }
}
