/*
 * Flat record for a stored test block, with Type kept as a string; CustomFields are read and
 * written through JSONTestBlockRecordCustomFieldsConverter as CustomFieldWithID items.
 */
using Cybevel.TestPlanAutomation.Converters;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestBlockRecord
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string UUID { get; set; }

        public int Version { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        [JsonConverter(typeof(JSONTestBlockRecordCustomFieldsConverter))]
        public List<CustomFieldWithID> CustomFields { get; set; }
    }
}
