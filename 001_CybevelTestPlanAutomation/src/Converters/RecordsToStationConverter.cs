/*
 * Assembles Station objects from flat record lists: for each station record it picks out the
 * devices and peripherals that belong to it, converts them with the device and peripheral
 * converters, and wraps them in a Station. ConvertAll hands the same full, unfiltered device and
 * peripheral lists to every station, relying on Convert to do the per-station filtering, and keeps
 * the input order of stations.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Devices;
using Cybevel.TestPlanAutomation.Stations;
using Cybevel.TestPlanAutomation.Peripherals;
using System.Linq;
using System.Collections.Generic;

namespace Cybevel.TestPlanAutomation.Converters
{
    class RecordsToStationConverter
    {
        private readonly DeviceRecordToDeviceConverter deviceRecordToDeviceConverter;
        private readonly PeripheralRecordToPeripheralConverter peripheralRecordToPeripheralConverter;

        public RecordsToStationConverter()
        {
            deviceRecordToDeviceConverter = new DeviceRecordToDeviceConverter();
            peripheralRecordToPeripheralConverter = new PeripheralRecordToPeripheralConverter();
        }

        public Station Convert(StationRecord stationRecord, IEnumerable<DeviceRecord> deviceRecords, IEnumerable<PeripheralRecord> peripheralRecords, IReadOnlyList<DeviceTypeRecord> deviceTypeRecords)
        {
            // Devices are matched by station ID, and records whose IP address is the literal "USB"
            // are left out of the station.
            IReadOnlyList<IDevice> devices = deviceRecordToDeviceConverter.ConvertAll(deviceRecords.Where(deviceRecord => deviceRecord.StationID == stationRecord.ID && deviceRecord.IPAddress != "USB"), deviceTypeRecords);
            IEnumerable<int> peripheralIDs = stationRecord.Peripherals.Select(partialPeripheralRecord => partialPeripheralRecord.ID);
            // Only peripherals whose ID appears in the station's own peripheral list are kept;
            // those entries supply just the IDs, while the full records come from the shared list.
            List<IPeripheral> peripherals = peripheralRecordToPeripheralConverter.ConvertAll(peripheralRecords.Where(peripheralRecord => peripheralIDs.Contains(peripheralRecord.ID)));

            return new Station(stationRecord.Name, stationRecord.ID, devices, peripherals);
        }

        public List<Station> ConvertAll(IEnumerable<StationRecord> stationRecords, IEnumerable<DeviceRecord> deviceRecords, IEnumerable<PeripheralRecord> peripheralRecords, IReadOnlyList<DeviceTypeRecord> deviceTypeRecords)
        {
            List<Station> stations = new List<Station>();

            foreach (StationRecord stationRecord in stationRecords) stations.Add(Convert(stationRecord, deviceRecords, peripheralRecords, deviceTypeRecords));

            return stations;
        }
    }
}
