/*
 * Reads a fiber name as a leading number plus an end type from a/b letters anywhere in it; "12b"
 * gives 12 and B, and "3ab" gives 3 and Dual.
 */
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured.Parsing
{
    internal static class FiberNameParser
    {
        public static ParsedFiberName Parse(string fiberName)
        {
            // With no leading digits, int.Parse gets an empty string and throws FormatException.
            int fiberNumber = int.Parse(new string(fiberName.TakeWhile(char.IsDigit).ToArray()));
            bool containsADesignation = fiberName.Contains('a') || fiberName.Contains('A');
            bool containsBDesignation = fiberName.Contains('b') || fiberName.Contains('B');
            EEndType endType;

            if (containsADesignation && containsBDesignation)
            {
                endType = EEndType.Dual;
            }
            else if (containsBDesignation)
            {
                endType = EEndType.B;
            }
            else
            {
                endType = EEndType.A;
            }

            return new ParsedFiberName(fiberNumber, endType);
        }
    }
}
