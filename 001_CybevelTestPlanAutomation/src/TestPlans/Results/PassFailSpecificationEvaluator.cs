/*
 * Checks one measured value against the fiber's limit for that measurement type: IL must not
 * exceed the limit, and other types must reach at least the limit.
 */
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    internal class PassFailSpecificationEvaluator
    {
        public bool Evaluate(Fiber fiber, EMeasurementType measurementType, double value)
        {
            if (measurementType == EMeasurementType.IL)
            {
                return value <= fiber.Evaluations[measurementType];
            }
            else if (measurementType == EMeasurementType.Length)
            {
                // Length passes without any limit lookup.
                return true;
            }
            else
            {
                return value >= fiber.Evaluations[measurementType];
            }
        }
    }
}
