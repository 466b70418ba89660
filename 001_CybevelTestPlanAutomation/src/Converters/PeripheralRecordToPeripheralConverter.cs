/*
 * Builds peripheral objects from stored peripheral records, choosing a printer or an exporter by
 * the record's type ID and passing on its name and address.
 */
using Cybevel.TestPlanAutomation.Peripherals;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Converters
{
    class PeripheralRecordToPeripheralConverter
    {
        public PeripheralRecordToPeripheralConverter() { }

        public IPeripheral Convert(PeripheralRecord peripheralRecord)
        {
            IPeripheral peripheral = null;

            // The integer type ID is cast straight to the enum; IDs matching neither case leave
            // the result null.
            switch ((EPeripheralTypeID)peripheralRecord.PeripheralTypeID)
            {
                case EPeripheralTypeID.Printer: peripheral = new XNSPrinter(peripheralRecord.Name, peripheralRecord.Address); break;

                case EPeripheralTypeID.Exporter: peripheral = new XNSExporter(peripheralRecord.Name, peripheralRecord.Address); break;

                default: break;
            }

            return peripheral;
        }

        public List<IPeripheral> ConvertAll(IEnumerable<PeripheralRecord> peripheralRecords)
        {
            // Nulls from unrecognised types are dropped, so the list can be shorter than the
            // input.
            return peripheralRecords.Select(record => Convert(record)).Where(peripheral => peripheral != null).ToList();
        }
    }
}
