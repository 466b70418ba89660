namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// A polarity test output mapping result.
    /// </summary>
    public class OutputMappingResult
    {
        /// <summary>
        /// Output mapping result.
        /// </summary>
        /// <param name="channel">Information tape channel.</param>
        /// <param name="expectedDetector">Expected powermeter detector.</param>
        /// <param name="mappedDetector">{ Mapped, Unknown, Unpolarized } powermeter detector.</param>
        /// <param name="mappingComplete">Whether the mapping is complete.</param>
        internal OutputMappingResult(int channel, int expectedDetector, int? mappedDetector, bool mappingComplete)
        {
            Channel = channel;
            ExpectedDetector = expectedDetector;
            MappedDetector = mappedDetector;

            // An incomplete mapping stays unjudged, so Passed is null rather than false.
            if (!mappingComplete)
            {
                Passed = null;
                return;
            }

            // No detector found with expected detector 0 counts as a pass; 0 therefore means no
            // output is expected.
            if (!mappedDetector.HasValue && expectedDetector == 0)
            {
                Passed = true;
            }
            else if (!mappedDetector.HasValue)
            {
                // No detector found where one was expected is a fail.
                Passed = false;
            }
            else
            {
                // A found detector must equal the expected one, e.g. expected 3 and mapped 3
                // passes, mapped 4 fails.
                Passed = expectedDetector == (int)mappedDetector;
            }
        }

        /// <summary>
        /// Information tape channel.
        /// </summary>
        public int Channel { get; private set; }
        /// <summary>
        /// Expected powermeter detector.
        /// </summary>
        public int ExpectedDetector { get; private set; }
        /// <summary>
        /// {Mapped, Unknown, Unpolarized} powermeter detector.
        /// </summary>
        public int? MappedDetector { get; private set; }
        /// <summary>
        /// Whether the mapping was passed.
        /// </summary>
        public bool? Passed { get; private set; }
    }
}
