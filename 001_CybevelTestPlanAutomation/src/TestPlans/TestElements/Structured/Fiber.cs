/*
 * Describes one fiber of a cable for a test run. The constructor derives the fiber number and end
 * type from the name, and marks the fiber dark when it has no measurements. Every property has a
 * private setter, so changing a fiber means building a new one, as TestPlanProcessor does.
 */
using System.Collections.Generic;
using System.Linq;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Parsing;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    public class Fiber
    {
        public Fiber(string name, IReadOnlyList<EMeasurementType> measurements, IReadOnlyList<int> wavelengths, IReadOnlyDictionary<EMeasurementType, double> evaluations, Prompt prompt, IReadOnlyList<PassFailExpression> advancedSpecifications = null)
        {
            this.Name = name;
            // FiberNumber and EndType come only from parsing Name, so a rebuilt fiber with the
            // same name gets the same values.
            ParsedFiberName parsedFiberName = FiberNameParser.Parse(name);
            this.FiberNumber = parsedFiberName.FiberNumber;
            this.EndType = parsedFiberName.EndType;
            this.Measurements = measurements.ToList();
            this.Wavelengths = wavelengths.ToList();
            this.Evaluations = evaluations;
            this.Prompt = prompt;
            // A null argument becomes an empty list, so AdvancedSpecifications is never null.
            this.AdvancedSpecifications = advancedSpecifications ?? new List<PassFailExpression>();
            // Dark means no measurements. For example, a fiber whose only measurement, IL, is
            // removed comes back dark.
            this.IsDarkFiber = Measurements.Count == 0;
        }

        public string Name { get; private set; }

        public int FiberNumber { get; private set; }

        public EEndType EndType { get; private set; }
        
        public bool IsDarkFiber { get; private set; }

        public Prompt Prompt { get; private set; }

        public IReadOnlyList<EMeasurementType> Measurements { get; private set; }

        public IReadOnlyList<PassFailExpression> AdvancedSpecifications { get; private set; }

        public IReadOnlyList<int> Wavelengths { get; private set; }

        public IReadOnlyDictionary<EMeasurementType, double> Evaluations { get; private set; }
    }
}
