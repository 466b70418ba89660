using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CableAssembly.Models.API
{
    /// <summary>
    /// Deserialized from the pushFields body. Both properties bind through the explicit names
    /// "dutSerialNum" and "fields"; a missing key leaves its property null.
    /// </summary>
    internal class ExternalFields
    {
        /// <summary>
        /// Gets or sets the DUT serial number assigned in this test.
        /// </summary>
        [JsonPropertyName("dutSerialNum")]
        public string DUTSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the list of custom fields.
        /// </summary>
        /// <value>
        /// Key: Custom field ID
        ///
        /// Value: Value to add to custom field.
        /// </value>
        [JsonPropertyName("fields")]
        public Dictionary<string, string> CustomFieldValues { get; set; }
    }
}
