/*
 * Returns a wavelength by index from the first procedure of a test block's specification, checking
 * the index against that procedure's list first.
 */
using Cybevel.TestPlanAutomation.TestPlans;
using System;

namespace Cybevel.TestPlanAutomation.Helpers
{
    public static class WavelengthHelper
    {
        public static int GetWavelengthByIndex(TestBlock testBlock, int index)
        {
            if (index < 0)
            {
                throw new IndexOutOfRangeException($"Wavelength index is out of range. Index must be greater than or equal to 0. Index: {index}.");
            }

            // Only Procedures[0] is consulted; with two wavelengths, index 1 returns the second
            // and index 2 throws IndexOutOfRangeException.
            if (index >= testBlock.Specification.Procedures[0].Wavelengths.Count)
            {
                throw new IndexOutOfRangeException($"Wavelength index is out of range. Index must be less than the number of wavelengths in the test block. Index: {index}.");
            }

            return testBlock.Specification.Procedures[0].Wavelengths[index];
        }
    }
}
