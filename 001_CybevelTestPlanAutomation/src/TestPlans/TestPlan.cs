/*
 * Plain data for a test plan: identity, template ID, an optional description, core size, update
 * time, its test blocks and wizard data; each block links back to it through ParentTestPlan.
 */
using System;
using System.Collections.Generic;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestPlan
    {
        public int ID { get; set; }

        public string UUID { get; set; }

        public int TestPlanTemplateID { get; set; }

        public string Name { get; set; }

        public string? Description { get; set; }

        public ECableCoreSize CableCoreSize { get; set; }

        public DateTime UpdatedAt { get; set; }

        public List<TestBlock> TestBlocks { get; set; }

        public WizardData WizardData { get; set; }
    }
}
