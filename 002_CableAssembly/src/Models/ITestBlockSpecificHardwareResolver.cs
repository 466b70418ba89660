using CableAssembly.Models.Testing;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Models
{
    /// <summary>
    /// Decides whether devices can run the test blocks of one test block type.
    /// </summary>
    internal interface ITestBlockSpecificHardwareResolver
    {
        /// <summary>
        /// Determines whether the device can run the test block.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>True if the device can run the test block, otherwise false.</returns>
        bool CanDeviceRunTestBlock(IDevice device, TestBlock testBlock);

        /// <summary>
        /// Determines whether the station can run the test block, with the reasons.
        /// </summary>
        /// <param name="testStation">The test station.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>The verdict and its details.</returns>
        CanStationRunTestBlockDetails DetailedCanStationRunTestBlock(TestStation testStation, TestBlock testBlock);
    }
}
