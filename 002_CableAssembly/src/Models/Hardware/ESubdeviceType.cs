namespace CableAssembly.Models.Hardware
{
    /// <summary>
    /// The kind of module a composite device is built from.
    /// </summary>
    internal enum ESubdeviceType
    {
        /// <summary>
        /// A return loss meter.
        /// </summary>
        RLM,

        /// <summary>
        /// A polarity test meter.
        /// </summary>
        PTM
    }
}
