/*
 * Holds the parsed leading fiber number and end type, both set only in the constructor.
 */
namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Parsing
{
    internal class ParsedFiberName
    {
        public ParsedFiberName(int fiberNumber, EEndType endType)
        {
            FiberNumber = fiberNumber;
            EndType = endType;
        }

        public int FiberNumber { get; private set; }
        public EEndType EndType { get; private set; }
    }
}
