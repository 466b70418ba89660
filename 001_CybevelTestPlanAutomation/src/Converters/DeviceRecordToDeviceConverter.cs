/*
 * Turns stored device records into device objects through a DeviceFactory. Each record's type ID
 * is looked up by name in the given type list, records on station 1 are dropped, and only the
 * names RL1/RLM and PT1/PTM produce a device. ConvertAll applies this to each record and discards
 * the nulls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Devices;

namespace Cybevel.TestPlanAutomation.Converters
{
    internal class DeviceRecordToDeviceConverter
    {
        private readonly DeviceFactory deviceFactory;

        public DeviceRecordToDeviceConverter()
        {
            deviceFactory = new DeviceFactory();
        }

        public IDevice? Convert(DeviceRecord deviceRecord, IReadOnlyList<DeviceTypeRecord> deviceTypeRecords)
        {
            IDevice? device = null;
            string deviceType = deviceTypeRecords.FirstOrDefault(deviceTypeRecord => deviceTypeRecord.ID == deviceRecord.DeviceTypeID).Name;
            // A StationID of 1 yields null, which ConvertAll filters out; a null StationID carries
            // on to the type check.
            if (deviceRecord.StationID is not null && deviceRecord.StationID is 1)
            {
                return null;
            }
            // Both names in each pair build the same kind of device, and any other type name
            // leaves device null. IPAddress.Parse throws on a malformed address.
            if (deviceType is "RL1" or "RLM")
            {
                device = deviceFactory.CreateRLM(IPAddress.Parse(deviceRecord.IPAddress), deviceRecord.SerialNumber);
            }
            else if (deviceType is "PT1" or "PTM")
            { 
                device = deviceFactory.CreatePTM(IPAddress.Parse(deviceRecord.IPAddress), deviceRecord.SerialNumber);
            }
            return device;
        }

        public List<IDevice> ConvertAll(IEnumerable<DeviceRecord> deviceRecords, IReadOnlyList<DeviceTypeRecord> deviceTypeRecords)
        {
            return deviceRecords.Select(record => Convert(record, deviceTypeRecords)).Where(device => device is not null).ToList();
        }
    }
}
