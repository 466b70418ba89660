/*
 * Builds a TestBlockTrace by turning each hardware device into a TraceDeviceRecord holding its
 * serial number and a trace device type. It then passes those records, the plan, the block and a
 * list copy of the custom fields to the trace constructor.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Trace
{
    /// <summary>
    /// Factory class for creating instances of <see cref="TestBlockTrace"/>.
    /// </summary>
    internal class TestBlockTraceFactory
    {
        public TestBlockTrace CreateTestBlockTrace(ETraceRunnerType traceRunnerType, List<IDevice> devices, string dutSerialNumber, TestPlan testPlan, TestBlock testBlock, IEnumerable<CustomFieldValue> customFields)
        {
            // ToList runs the mapping at once, so an unsupported device throws here, before any
            // trace exists.
            var traceDeviceRecords = devices.Select(device => CreateTraceDeviceRecord(device)).ToList();
            return new TestBlockTrace(dutSerialNumber, testPlan, testBlock, customFields.ToList(), traceRunnerType, traceDeviceRecords);
        }

        /// <summary>
        /// The checks run in the order RDSP, RDP, RLM, PTM, so a device that implements more than
        /// one of these interfaces takes the first match. Any other device throws
        /// ArgumentException, which stops the whole CreateTestBlockTrace call.
        /// </summary>
        private TraceDeviceRecord CreateTraceDeviceRecord(IDevice device)
        {
            ETraceDeviceType deviceType;

            if (device is IRDSP)
            {
                deviceType = ETraceDeviceType.RDSP;
            }
            else if (device is IRDP)
            {
                deviceType = ETraceDeviceType.RDP;
            }
            else if (device is IRLM)
            {
                deviceType = ETraceDeviceType.RLM;
            }
            else if (device is IPTM)
            {
                deviceType = ETraceDeviceType.PTM;
            }
            else
            {
                throw new ArgumentException("Unsupported device type for tracing.", nameof(device));
            }

            return new TraceDeviceRecord(device.SerialNumber, deviceType);
        }
    }
}
