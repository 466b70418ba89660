/*
 * JSON envelope whose "message" property carries the list of test plans.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    internal class TestPlansMessage
    {
        [JsonPropertyName("message")]
        public List<TestPlan> TestPlans { get; set; }
    }
}
