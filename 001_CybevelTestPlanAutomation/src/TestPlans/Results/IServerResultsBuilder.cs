using Cybevel.TestPlanAutomation.Runners;
using System.Collections.Generic;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.ReturnLoss;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents an interface to build Server Results.
    /// </summary>
    internal interface IServerResultsBuilder<T1, T2, T3> where T1 : IDevice where T2 : ServerResults
    {
        /// <summary>
        /// Builds the server results.
        /// </summary>
        /// <param name="device">Device that ran the test block.</param>
        /// <param name="dutSerialNumber">Device Under Test (DUT) serial number.</param>
        /// <param name="testBlock">Test block.</param>
        /// <param name="customFields">Custom fields.</param>
        /// <param name="testResults">Output from the test procedure.</param>
        public T2 BuildResults(T1 device, string dutSerialNumber, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields, T3 testResults);
    }
}
