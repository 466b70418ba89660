/*
 * Carries an ID, type ID, name and address; System.Text.Json maps the type ID to the deviceTypeId
 * key rather than the property name.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Peripherals
{
    internal class PeripheralRecord
    {
        public int ID { get; set; }

        [JsonPropertyName("deviceTypeId")]
        public int PeripheralTypeID { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }
    }
}
