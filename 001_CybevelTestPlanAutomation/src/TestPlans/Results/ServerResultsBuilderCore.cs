/*
 * Fills the ServerResults fields that every results type shares: the device serial, DUT serial,
 * test plan UUID, block and first-procedure IDs, and a map from custom field name to value.
 */
using System.Collections.Generic;
using Cybevel.Hardware.Devices.General;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    internal class ServerResultsBuilderCore
    {
        public ServerResultsBuilderCore()
        {

        }

        /// <summary>
        /// Converts the custom field values to TAS Custom Fields
        /// </summary>
        private Dictionary<string, string> FormatCustomFields(IEnumerable<CustomFieldValue> customFields)
        {
            var customFieldsDictionary = new Dictionary<string, string>();
            foreach (var customField in customFields)
            {
                // Add throws on a repeated name, so custom field names must be unique within one
                // call.
                customFieldsDictionary.Add(customField.Name, customField.Value);
            }

            return customFieldsDictionary;
        }

        /// <summary>
        /// Sets the server results properties that are shared between server results types
        /// </summary>
        public void SetServerResultsProperties(ServerResults serverResults, IDevice device, string dutSerialNumber, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields)
        {
            serverResults.DeviceSerialNumber = device.SerialNumber;

            serverResults.DUTSerialNumber = dutSerialNumber;
            serverResults.TestPlanUUID = testBlock.ParentTestPlan.UUID;
            serverResults.TestBlockID = testBlock.ID;
            // Only the first procedure is used, so the specification must have at least one.
            serverResults.ProcedureID = testBlock.Specification.Procedures[0].ID;

            serverResults.CustomFields = FormatCustomFields(customFields);
        }
    }
}
