namespace CableAssembly.Messages
{
    /// <summary>
    /// Signals that a custom field value has changed.
    /// </summary>
    internal class CustomFieldValueChangedMessage
    {
        /// <summary>
        /// Carries no data, so receivers must re-read field values themselves.
        /// </summary>
        public CustomFieldValueChangedMessage()
        {
        }
    }
}
