/*
 * Carries an ID, name and address, like PeripheralRecord minus its type ID.
 */
namespace Cybevel.TestPlanAutomation.Peripherals
{
    internal class PartialPeripheralRecord
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }
    }
}
