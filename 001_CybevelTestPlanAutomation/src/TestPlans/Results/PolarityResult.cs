/*
 * Tracks polarity mapping outcomes, one entry per output channel, and rolls them into one
 * tri-state Passed flag. Entries are built complete from expected and mapped detectors, copied
 * from existing results, or left pending from expected detectors alone. Later calls replace a
 * window of entries starting at a mapping offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Polarity result.
    /// </summary>
    public class PolarityResult : IPolarityResult
    {
        /// <summary>
        /// Entries are replaced by index after construction, never added or removed, so the count
        /// stays fixed.
        /// </summary>
        private readonly List<OutputMappingResult> mappingResults;

        /// <summary>
        /// Channels are 1-based and shifted by the offset: with mappingOffset 4, index 0 becomes
        /// channel 5.
        /// </summary>
        internal PolarityResult(List<int> expectedDetectors, IReadOnlyList<int?> mappedDetectors, int mappingOffset)
        {
            if (expectedDetectors.Count() != mappedDetectors.Count())
            {
                throw new ArgumentException("Expected detectors list and mapped detectors list lengths must match. " +
                    "Expected detectors length: " + expectedDetectors.Count() + ". " +
                    "Mapped detectors length: " + mappedDetectors.Count() + ".");
            }

            mappingResults = new List<OutputMappingResult>();

            for (int i = 0; i < expectedDetectors.Count(); i++)
            {
                mappingResults.Add(new OutputMappingResult(i + mappingOffset + 1, expectedDetectors[i], mappedDetectors[i], true));
            }

            UpdatePassed();
        }

        /// <summary>
        /// Copies the entries, so later replacements do not touch the caller's list.
        /// </summary>
        internal PolarityResult(IReadOnlyList<OutputMappingResult> mappingResults)
        {
            this.mappingResults = mappingResults.ToList();

            UpdatePassed();
        }

        /// <summary>
        /// Every entry starts pending, so Passed starts null unless the list is empty.
        /// </summary>
        internal PolarityResult(List<int> expectedDetectors, int mappingOffset)
        {
            mappingResults = new List<OutputMappingResult>();

            for (int i = 0; i < expectedDetectors.Count(); i++)
            {
                mappingResults.Add(new OutputMappingResult(i + mappingOffset + 1, expectedDetectors[i], null, false));
            }

            UpdatePassed();
        }

        /// <summary>
        /// Keeps each entry's expected detector; offset 8 with three detectors replaces indexes 8
        /// to 10 as channels 9 to 11.
        /// </summary>
        internal void UpdateResults(IReadOnlyList<int?> mappedDetectors, int mappingOffset)
        {
            for (int i = 0; i < mappedDetectors.Count; ++i)
            {
                mappingResults[i + mappingOffset] = new OutputMappingResult(i + mappingOffset + 1, MappingResults[i + mappingOffset].ExpectedDetector, mappedDetectors[i], true);
            }

            UpdatePassed();
        }

        internal void ClearResults(int mappingOffset, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                mappingResults[i + mappingOffset] = new OutputMappingResult(i + mappingOffset + 1, MappingResults[i + mappingOffset].ExpectedDetector, null, false);
            }

            UpdatePassed();
        }

        /// <summary>
        /// Numbers channels from 1 with no offset and sets Passed to null directly, even for an
        /// empty list.
        /// </summary>
        internal void ClearResults()
        {
            for (int i = 0; i < mappingResults.Count; ++i)
            {
                mappingResults[i] = new OutputMappingResult(i + 1, MappingResults[i].ExpectedDetector, null, false);
            }

            Passed = null;
        }

        /// <summary>
        /// Mapping results.
        /// </summary>
        public IReadOnlyList<OutputMappingResult> MappingResults
        {
            get
            {
                return mappingResults;
            }
        }

        /// <summary>
        /// Whether polarity result passed.
        /// </summary>
        public bool? Passed { get; private set; }

        /// <summary>
        /// One pending entry makes the whole result null, and an empty list yields true.
        /// </summary>
        private void UpdatePassed()
        {
            if (MappingResults.Any(result => !result.Passed.HasValue))
            {
                Passed = null;
            }
            else
            {
                Passed = MappingResults.All(result => (bool)result.Passed);
            }
        }
    }
}
