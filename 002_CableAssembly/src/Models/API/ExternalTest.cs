using CableAssembly.Converters;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CableAssembly.Models.API
{
    /// <summary>
    /// Information received from the pushTestPlan API.
    /// </summary>
    internal class ExternalTest
    {
        /// <summary>
        /// Gets or sets the testPlan to run.
        /// Includes UUID.
        /// </summary>
        public TestPlanRecord TestPlan { get; set; }

        /// <summary>
        /// Gets or sets the list of test blocks to run
        /// If this empty, run whole plan.
        /// </summary>
        [JsonPropertyName("testBlocksToRun")]
        public IReadOnlyList<TestBlockRecord> TestBlocks { get; set; }

        /// <summary>
        /// Gets or sets the DUT serial number assigned in this test.
        /// </summary>
        [JsonPropertyName("dutSerialNum")]
        public string DUTSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether external results should be loaded. If this is null, the application should try and determine it itself.
        /// </summary>
        [JsonConverter(typeof(JSONLoadExistingResultsConverter))]
        [JsonPropertyName("retryMode")]
        public bool? LoadExistingResults { get; set; }
    }

    /// <summary>
    /// Defines a record for a test block.
    /// </summary>
    internal class TestBlockRecord
    {
        /// <summary>
        /// Gets or sets UUID for this plan.
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// Gets or sets the list of custom fields to override.
        /// </summary>
        /// <value>
        /// Key: Custom field ID
        ///
        /// Value: Value to add to custom field.
        /// </value>
        [JsonPropertyName("fields")]
        public Dictionary<string, string> CustomFieldValues { get; set; }
    }

    /// <summary>
    /// Defines a record for a test plan.
    /// </summary>
    internal class TestPlanRecord
    {
        /// <summary>
        /// Gets or sets UUID for this plan.
        /// </summary>
        public string UUID { get; set; }
    }
}
