/*
 * Specification of a test block: assembly type, length mode, hybrid flag, the procedure list and
 * custom fields read from JSON "fields".
 */
using System.Collections.Generic;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class TestSpecification
    {
        public string AssemblyType { get; set; }
        public ELengthMode AssemblyLength { get; set; }
        public bool HybridAssembly { get; set; }
        /// <summary>
        /// Processing uses only the first procedure.
        /// </summary>
        public List<TestProcedure> Procedures { get; set; }
        [JsonPropertyName("fields")]
        public List<CustomField> CustomFields { get; set; }
    }
}
