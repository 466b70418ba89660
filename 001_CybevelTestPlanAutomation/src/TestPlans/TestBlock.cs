/*
 * Base record for a test block. Its Type goes through JSONTestBlockTypeConverter, and
 * ParentTestPlan is left out of JSON, so it has to be set again after loading.
 */
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestBlock
    {
        public int ID { get; set; }

        [JsonConverter(typeof(JSONTestBlockTypeConverter))]
        public ETestBlockType Type { get; set; }

        public ECableCoreSize CableCoreSize { get; set; }

        public string Name { get; set; }

        public string UUID { get; set; }
        public int Version { get; set; }

        public TestSpecification Specification { get; set; }

        /// <summary>
        /// Kept out of JSON so that serializing a plan does not loop back through
        /// TestPlan.TestBlocks; TestBlockTraceSaveService restores it after a load.
        /// </summary>
        [JsonIgnore]
        public TestPlan ParentTestPlan { get; set; }

        public bool TestPlanPolarityWithILRL { get; set; }

        public ERealTimeDisplayMode RealTimeDisplayMode { get; set; }

    }
}
