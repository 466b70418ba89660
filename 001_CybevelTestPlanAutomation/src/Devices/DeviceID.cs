/*
 * Holds a single integer device ID and nothing else.
 */
namespace Cybevel.TestPlanAutomation.Devices
{
    internal class DeviceID
    {
        public int ID { get; set; }
    }
}
