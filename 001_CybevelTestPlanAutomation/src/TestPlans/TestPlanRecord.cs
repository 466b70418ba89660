/*
 * Plain settable record of a test plan: identity, name, description, core size, an optional import
 * date, creation and update times, its test block records and labels.
 */
using System;
using System.Collections.Generic;
using Cybevel.TestPlanAutomation.Converters;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestPlanRecord
    {
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ECableCoreSize CableCoreSize { get; set; }
        public DateTime? ImportDate { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public List<TestBlockRecord> TestBlocks { get; set; }
        public List<Label> Labels { get; set; }
    }
}
