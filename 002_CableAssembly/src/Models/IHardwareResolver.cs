using CableAssembly.Models.Testing;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans;
using System.Collections.Generic;

namespace CableAssembly.Models
{
    /// <summary>
    /// Decides whether a station's devices can run a test block and picks the devices that run it.
    /// </summary>
    internal interface IHardwareResolver
    {
        /// <summary>
        /// Determines whether the station has devices that can run the test block.
        /// </summary>
        /// <param name="testStation">The test station.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>True if the station can run the test block, otherwise false.</returns>
        bool CanStationRunTestBlock(TestStation testStation, TestBlock testBlock);

        /// <summary>
        /// Determines whether the station can run the test block, with the reasons.
        /// </summary>
        /// <param name="testStation">The test station.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>The verdict and its details.</returns>
        CanStationRunTestBlockDetails DetailedCanStationRunTestBlock(TestStation testStation, TestBlock testBlock);

        /// <summary>
        /// Picks the station devices that run the test block.
        /// </summary>
        /// <param name="testStation">The test station.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>The device and, for a test that needs two devices, the second device; null where none qualifies.</returns>
        (IDevice TestStationDevice, IDevice SecondDevice) GetTestBlockCapableDevices(TestStation testStation, TestBlock testBlock);

        /// <summary>
        /// Determines whether the devices, in order, can run the test block.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="testBlock">The test block.</param>
        /// <returns>True if the devices can run the test block, otherwise false.</returns>
        bool CanOrderedSetOfDevicesRunTestBlock(IEnumerable<IDevice> devices, TestBlock testBlock);
    }
}
