/*
 * Converts the test status enum to and from fixed upper-case tokens in JSON, with Read and Write
 * as exact inverses for the three statuses.
 */
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Converters
{
    class JSONTestStatusConverter : JsonConverter<ETestStatus>
    {
        /// <summary>
        ///     Reads and converts the JSON to type <see cref="ETestStatus" />.
        /// </summary>
        public override ETestStatus Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Matching is exact and case-sensitive, so a different casing or a null token falls to
            // the default branch and throws.
            switch (reader.GetString())
            {
                case "TEST_STATUS__PASS": return ETestStatus.Pass;
                case "TEST_STATUS__FAIL": return ETestStatus.Fail;
                case "TEST_STATUS__INCOMPLETE": return ETestStatus.Incomplete;
                default: throw new NotImplementedException();
            }
        }

        public override void Write(Utf8JsonWriter writer, ETestStatus value, JsonSerializerOptions options)
        {
            switch (value)
            {
                case ETestStatus.Pass: writer.WriteStringValue("TEST_STATUS__PASS"); break;
                case ETestStatus.Fail: writer.WriteStringValue("TEST_STATUS__FAIL"); break;
                case ETestStatus.Incomplete: writer.WriteStringValue("TEST_STATUS__INCOMPLETE"); break;
                // Any value other than the three listed, such as an integer cast to the enum,
                // throws instead of writing anything.
                default: throw new NotImplementedException();
            }
        }
    }
}
