/*
 * Sends hardware-capability questions to a resolver chosen by test block type, either IL/RL or
 * polarity, and combines their answers when a test block is composite. Composite blocks are split
 * into sub-blocks here and each one is checked separately. The per-device check rejects composite
 * blocks outright, so every composite path breaks the block apart before calling it. The
 * constructor builds both type-specific resolvers, and they share one switch resolver and the
 * catalog provider.
 */
using CableAssembly.Models.Testing;
using Cybevel.Core.Localization;
using Cybevel.Hardware.Converters;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models
{
    internal class HardwareResolver : IHardwareResolver
    {
        public HardwareResolver(FiberTypeToStringConverter fiberTypeToStringConverter, ICatalogProvider catalogProvider)
        {
            SwitchHardwareResolver switchHardwareResolver = new SwitchHardwareResolver(catalogProvider);

            ilrlTestBlockResolver = new ILRLTestBlockHardwareResolver(switchHardwareResolver, catalogProvider);
            polarityTestBlockResolver = new PolarityTestBlockHardwareResolver(switchHardwareResolver, 
                                                                              fiberTypeToStringConverter, 
                                                                              catalogProvider);
        }

        public bool CanStationRunTestBlock(TestStation testStation, TestBlock testBlock)
        {
            // Only this method guards against null arguments; a null station or block gives false
            // instead of an exception.
            if((testStation == null) || (testBlock == null))
            {
                return false;
            }

            if(testBlock is CompositeTestBlock compositeTestBlock)
            {
                // Each sub-block must be runnable by at least one station device, but different
                // sub-blocks may be matched by different devices. Example: sub-blocks ILRL and
                // Polarity pass if device A runs the first and device B runs the second.
                return compositeTestBlock.TestBlocks.All(subTestBlock => 
                {
                    return testStation.Station.Devices.Any(device => CanDeviceRunTestBlock(device, subTestBlock));
                });
            }

            return testStation.Station.Devices.Any(device => CanDeviceRunTestBlock(device, testBlock));
        }

        public CanStationRunTestBlockDetails DetailedCanStationRunTestBlock(TestStation testStation, TestBlock testBlock)
        {
            if(testBlock is CompositeTestBlock compositeTestBlock)
            {
                // This projection is lazy, so each of the later SelectMany, Where and First calls
                // enumerates it again and calls the sub-resolvers again.
                IEnumerable<CanStationRunTestBlockDetails> details = compositeTestBlock.TestBlocks.Select(subTestBlock => 
                {
                    ITestBlockSpecificHardwareResolver resolver = GetResolver(subTestBlock);

                    CanStationRunTestBlockDetails details = resolver.DetailedCanStationRunTestBlock(testStation, subTestBlock);

                    return details;
                });

                IEnumerable<CanDeviceRunTestBlockDetails> canDevicesRunTestBlockDetails = details.SelectMany(details => details.CanDevicesRunTestBlockDetails);
                IEnumerable<string> subDetails = details.SelectMany(details => details.SubDetails);
                // The headline comes from the first failing sub-block, so one failure makes the
                // whole composite fail. If every sub-block passes, the first sub-block's result is
                // used. An empty composite makes First throw.
                CanStationRunTestBlockDetails failDetails = details.Where(details => details.StationCanRunTestBlock == false).FirstOrDefault();

                if(failDetails == null)
                {
                    failDetails = details.First();
                }

                // Sub-details and device results from every sub-block are merged, whichever
                // sub-block supplied the headline.
                return new CanStationRunTestBlockDetails(failDetails.StationCanRunTestBlock, failDetails.Details, subDetails, canDevicesRunTestBlockDetails.ToList());
            }

            ITestBlockSpecificHardwareResolver singleResolver = GetResolver(testBlock);
            return singleResolver.DetailedCanStationRunTestBlock(testStation, testBlock);
        }

        public (IDevice TestStationDevice, IDevice SecondDevice) GetTestBlockCapableDevices(TestStation testStation, TestBlock testBlock)
        {
            if(testBlock is CompositeTestBlock compositeTestBlock)
            {
                // Only the first and last sub-blocks are matched. Each gives the first capable
                // device or null, and the same device may fill both slots.
                IDevice firstDevice = testStation.Station.Devices.FirstOrDefault(device => CanDeviceRunTestBlock(device, compositeTestBlock.TestBlocks.First()));
                IDevice secondDevice = testStation.Station.Devices.FirstOrDefault(device => CanDeviceRunTestBlock(device, compositeTestBlock.TestBlocks.Last()));
                return (firstDevice, secondDevice);
            }

            // OrderBy is stable, so devices implementing IRDP come first, followed by the rest,
            // each group in station order. The first capable device wins, or null if none is
            // capable.
            IEnumerable<IDevice> orderedUnitsByTypePreference = testStation.Station.Devices.OrderBy(device => device is IRDP ? 0 : 1);
            IDevice testDevice = orderedUnitsByTypePreference.FirstOrDefault(device => CanDeviceRunTestBlock(device, testBlock));

            return (testDevice, null);
        }

        public bool CanDeviceRunTestBlock(IDevice device, TestBlock testBlock)
        {
            // The caller must split composite blocks first, as the other methods here do, because
            // GetResolver picks a resolver from a single block type.
            if(testBlock is CompositeTestBlock)
            {
                throw new ArgumentException("Composite test blocks are not supported.");
            }
            
            ITestBlockSpecificHardwareResolver resolver = GetResolver(testBlock);
            return resolver.CanDeviceRunTestBlock(device, testBlock);
        }

        public bool CanOrderedSetOfDevicesRunTestBlock(IEnumerable<IDevice> devices, TestBlock testBlock)
        {
            if(testBlock is CompositeTestBlock compositeTestBlock)
            {
                // Sub-blocks and devices are paired by position, and Zip stops at the shorter
                // sequence, so extra devices are ignored. A null device in a pair fails the check.
                // Example: [ILRL, Polarity] with [A, null] gives false.
                return compositeTestBlock.TestBlocks.Zip(devices, (subTestBlock, device) => (subTestBlock, device))
                                                    .All(testBlockDeviceTuple => 
                                                         testBlockDeviceTuple.device != null && CanDeviceRunTestBlock(testBlockDeviceTuple.device, testBlockDeviceTuple.subTestBlock));
            }

            // A single block is checked only against the first device; an empty sequence makes
            // First throw.
            return CanDeviceRunTestBlock(devices.First(), testBlock);
        }
        
        private ITestBlockSpecificHardwareResolver GetResolver(TestBlock testBlock)
        {
            // Any type other than ILRL or Polarity throws NotSupportedException, which propagates
            // out of every public method that reaches this point.
            return testBlock.Type switch
            {
                ETestBlockType.ILRL => ilrlTestBlockResolver,
                ETestBlockType.Polarity => polarityTestBlockResolver,
                _ => throw new NotSupportedException("Only IL/RL and polarity test blocks are supported."),
            };
        }

        private readonly ILRLTestBlockHardwareResolver ilrlTestBlockResolver;
        private readonly PolarityTestBlockHardwareResolver polarityTestBlockResolver;
    }
}
