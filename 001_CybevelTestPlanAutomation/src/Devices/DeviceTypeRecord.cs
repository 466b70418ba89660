/*
 * Device type entry pairing a numeric ID with its name.
 */
namespace Cybevel.TestPlanAutomation.Devices
{
    internal class DeviceTypeRecord
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
