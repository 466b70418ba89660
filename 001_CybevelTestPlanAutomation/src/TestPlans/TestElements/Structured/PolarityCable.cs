namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    /// <summary>
    /// Cable polarity test information.
    /// </summary>
    public class PolarityCable
    {
        /// <summary>
        /// Cable polarity test initializer.
        /// </summary>
        /// <param name="name">Polarity test name.</param>
        /// <param name="index">Polarity test index.</param>
        /// <param name="numberOfFibers">Number of fibers in polarity test.</param>
        /// <param name="offset">Starting fiber offset.</param>
        /// <param name="mappingOffset">Port mapping results offset.</param>
        public PolarityCable(string name, int index, int numberOfFibers, int offset, int mappingOffset)
        {
            // Values are stored as given with no range checks; Offset and MappingOffset are not
            // validated against NumberOfFibers or each other.
            Name = name;
            Index = index;
            NumberOfFibers = numberOfFibers;
            Offset = offset;
            // MappingOffset is the zero-based position of this cable's first entry in a shared
            // mapping list.
            MappingOffset = mappingOffset;
        }

        /// <summary>
        /// Polarity test name.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Polarity test index.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Number of fibers in polarity test.
        /// </summary>
        public int NumberOfFibers { get; private set; }
        /// <summary>
        /// Starting fiber offset.
        /// </summary>
        public int Offset { get; private set; }
        /// <summary>
        /// Port mapping results offset.
        /// </summary>
        public int MappingOffset { get; private set; }
    }
}
