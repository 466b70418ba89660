/*
 * Pairs a device serial number with its trace device type, which JsonStringEnumConverter writes to
 * JSON as the enum name.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Trace
{
    public class TraceDeviceRecord
    {
        public TraceDeviceRecord(string serialNumber, ETraceDeviceType deviceType)
        {
            SerialNumber = serialNumber;
            DeviceType = deviceType;
        }
        public string SerialNumber { get; private set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ETraceDeviceType DeviceType { get; private set; }
    }
}
