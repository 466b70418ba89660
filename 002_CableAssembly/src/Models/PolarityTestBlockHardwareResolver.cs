/*
 * Decides whether a polarity test block can run on one device, or on any polarity meter of a test
 * station, and explains the outcome with localized messages. The station check keeps only the
 * station's IPTM devices and runs the per-device check on each one. The per-device check works
 * through an ordered chain of rules and returns the first failure it finds, or a success. For an
 * IRDP whose first subdevice is an IRLM, when the block has a fiber-to-optical-path map, the
 * switch check is handed to SwitchHardwareResolver. Otherwise channel counts are compared with the
 * first procedure of the block's specification.
 */
using CableAssembly.Models.Testing;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Hardware.Converters;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Wizard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models
{
    internal class PolarityTestBlockHardwareResolver : ITestBlockSpecificHardwareResolver
    {
        private readonly ICatalogProvider catalogProvider;
        /// <summary>
        /// Built here rather than injected, and used only to turn the block's cable core size into
        /// a fiber type for the wrong-fiber message.
        /// </summary>
        private readonly CableCoreSizeToFiberTypeConverter cableCoreSizeToFiberTypeConverter;
        private readonly FiberTypeToStringConverter fiberTypeToStringConverter;
        private readonly SwitchHardwareResolver switchHardwareResolver;

        public PolarityTestBlockHardwareResolver(SwitchHardwareResolver switchHardwareResolver,
            FiberTypeToStringConverter fiberTypeToStringConverter,
            ICatalogProvider catalogProvider)
        {
            this.switchHardwareResolver = switchHardwareResolver;
            this.catalogProvider = catalogProvider;
            this.fiberTypeToStringConverter = fiberTypeToStringConverter;
            cableCoreSizeToFiberTypeConverter = new CableCoreSizeToFiberTypeConverter();
        }

        /// <summary>
        /// Reduces the detailed check to its flag, so it throws the same ArgumentException for a
        /// block that is not a polarity block.
        /// </summary>
        public bool CanDeviceRunTestBlock(IDevice device, TestBlock testBlock)
        {
            return DetailedCanDeviceRunTestBlock(device, testBlock).DeviceCanRunTestBlock;
        }

        private CanDeviceRunTestBlockDetails DetailedCanDeviceRunTestBlock(IDevice device, TestBlock testBlock)
        {
            // The cast happens before any check, so ptm is null for a non-PTM device, and the
            // IsPTMDevice check below returns before ptm is used.
            var ptm = device as IPTM;
            // A block of another type is treated as a caller error, so it throws instead of
            // returning a negative result.
            if (testBlock.Type != ETestBlockType.Polarity)
            {
                throw new ArgumentException("Only polarity test blocks are supported.");
            }
            if (!IsPTMDevice(device))
            {
                return new CanDeviceRunTestBlockDetails(device,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The device is not a polarity meter. The test block requires a polarity meter to run."));
            }
            if (!ptm.IsInitialized)
            {
                return new CanDeviceRunTestBlockDetails(ptm,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The polarity meter is not initialized."));
            }
            // The null-conditional chain means a plan without wizard or assembly data skips this
            // rule.
            if (!IsRDPDevice(device) && testBlock.ParentTestPlan.WizardData?.Assembly?.TerminationTypeEndB == ETerminationType.BareFiber)
            {
                return new CanDeviceRunTestBlockDetails(ptm,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The polarity meter cannot run tests with unterminated/bare fiber. The test block requires an RD-P or RD-SP to run."));
            }
            // Combined polarity and IL/RL is accepted only on an IRDSP, so every other meter fails
            // here.
            if (!IsRDSPDevice(device) && testBlock.TestPlanPolarityWithILRL)
            {
                return new CanDeviceRunTestBlockDetails(ptm,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The polarity meter cannot run tests with combined polarity and IL/RL. The test block requires an RD-SP to run."));
            }
            // The message reads Subdevices[0] as an IRLM. RDPHasCorrectFiberType returns true when
            // that subdevice is not an IRLM, so this branch runs only when it is one.
            if (IsRDPDevice(device) && !RDPHasCorrectFiberType((device as IRDP), testBlock))
            {
                return new CanDeviceRunTestBlockDetails(ptm,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The polarity meter does not have the correct fiber type. The test block requires {0} fiber. The meter has {1} fiber.",
                        fiberTypeToStringConverter.Convert(cableCoreSizeToFiberTypeConverter.Convert(testBlock.CableCoreSize), false, true),
                        fiberTypeToStringConverter.Convert(((device as IRDP).Subdevices[0] as IRLM).Fiber.FiberType, false, true)));
            }
            // The three branches exclude each other. An IRDP whose RLM passes the switch check
            // skips both channel-count checks. The multi-cable branch runs only for an IRDP that
            // lacks an IRLM at index 0 or whose block has no optical-path map.
            if (device is IRDP irdp &&
                irdp.Subdevices[0] is IRLM rlm &&
                testBlock.Specification.Procedures[0].FiberToOpticalPathMap != null)
            {
                // Only a failing switch result is passed on, keeping the resolver's own message. A
                // passing one falls through to the generic success.
                var checkRLMDetails = switchHardwareResolver.RLMHasTestBlockSwitchesWithDetails(rlm, testBlock, ((IDevice)irdp).Name);

                if (!checkRLMDetails.DeviceCanRunTestBlock)
                {
                    return new CanDeviceRunTestBlockDetails(ptm, false, checkRLMDetails.Details);
                }
            }
            else if (device is IRDP ptmIrdp && TestBlockIsMultiCable(ptmIrdp, testBlock))
            {
                // Multi-cable blocks need as many channels as the largest cable's fiber count, not
                // the sum: cables of 12 and 8 fibers need 12 channels.
                if (!RDPHasMultiCableChannels(ptmIrdp, testBlock))
                {
                    return new CanDeviceRunTestBlockDetails(ptm,
                        false,
                        catalogProvider.CurrentCatalog.GetString("The {0} does not have enough channels. The test block requires {1}. The meter has {2}.",
                            device.Name,
                            testBlock.Specification.Procedures[0].MultiCablePolarityStructure.Max(polarityCable => polarityCable.NumberOfFibers),
                            ((IPTM)ptmIrdp).NumberOfChannels));
                }
            }
            else if (!PTMHasChannels(ptm, testBlock))
            {
                // Single-cable case: the meter needs one channel per entry of the first
                // procedure's PolarityMapping, so 12 mappings on an 8-channel meter fail.
                return new CanDeviceRunTestBlockDetails(ptm,
                    false,
                    catalogProvider.CurrentCatalog.GetString("The polarity meter does not have enough channels. The test block requires {0}. The meter has {1}.",
                        testBlock.Specification.Procedures[0].PolarityMapping.Count(), ptm.NumberOfChannels));
            }

            return new CanDeviceRunTestBlockDetails(ptm,
                true,
                catalogProvider.CurrentCatalog.GetString("The polarity meter can run the test block."));
        }

        public CanStationRunTestBlockDetails DetailedCanStationRunTestBlock(TestStation testStation, TestBlock testBlock)
        {
            var ptmDevices = testStation.Station.Devices.Where(device => device is IPTM);
            if (testBlock.Type != ETestBlockType.Polarity)
            {
                throw new ArgumentException("Only polarity test blocks are supported.");
            }
            // With no polarity meters, the reason goes into the station-level message list and the
            // per-device list is empty.
            if (ptmDevices.Count() == 0)
            {
                return new CanStationRunTestBlockDetails(false,
                    catalogProvider.CurrentCatalog.GetString("The station cannot run the test block."),
                    new List<string>() { catalogProvider.CurrentCatalog.GetString("The station does not have any polarity meters.") },
                    new List<CanDeviceRunTestBlockDetails>());
            }
            // The projection is deferred. Any stops at the first meter that passes, and ToList
            // then runs the check again for every meter, so the result carries all per-device
            // details.
            var canPTMRunTestBlockDetailsCollection = ptmDevices.Select(device => DetailedCanDeviceRunTestBlock(device, testBlock));
            if (canPTMRunTestBlockDetailsCollection.Any(canPTMRunTestBlockDetails => canPTMRunTestBlockDetails.DeviceCanRunTestBlock))
            {
                return new CanStationRunTestBlockDetails(true,
                    catalogProvider.CurrentCatalog.GetString("The station can run the test block."),
                    new List<string>(),
                    canPTMRunTestBlockDetailsCollection.ToList());
            }
            return new CanStationRunTestBlockDetails(false,
                    catalogProvider.CurrentCatalog.GetString("The station cannot run the test block."),
                    new List<string>(),
                    canPTMRunTestBlockDetailsCollection.ToList());
        }

        private bool IsPTMDevice(IDevice device)
        {
            return device is IPTM;
        }

        private bool IsRDSPDevice(IDevice device)
        {
            return device is IRDSP;
        }

        private bool IsRDPDevice(IDevice device)
        {
            return device is IRDP;
        }

        private bool PTMHasChannels(IPTM ptm, TestBlock testBlock)
        {
            return ptm.NumberOfChannels >= testBlock.Specification.Procedures[0].PolarityMapping.Count();
        }

        private bool RDPHasMultiCableChannels(IRDP rdp, TestBlock testBlock)
        {
            return ((IPTM)rdp).NumberOfChannels >= testBlock.Specification.Procedures[0].MultiCablePolarityStructure.Max(polarityCable => polarityCable.NumberOfFibers);
        }

        private bool RDPHasCorrectFiberType(IRDP rdp, TestBlock testBlock)
        {
            var rlm = rdp.Subdevices[0] as IRLM;
            // Passes when the first subdevice is not an IRLM, when a single-mode block meets
            // SingleModeFiber, or whenever the RLM fiber is SingleModeAPCFiber whatever the core
            // size. A single-mode block on a SingleModeFiber RLM passes, while any other core size
            // on that same RLM fails.
            return rlm == null || ((testBlock.CableCoreSize == ECableCoreSize.SingleMode && rlm.Fiber.FiberType == EFiberType.SingleModeFiber) ||
                rlm.Fiber.FiberType == EFiberType.SingleModeAPCFiber);
        }

        private bool TestBlockIsMultiCable(IRDP rdp, TestBlock testBlock)
        {
            // A null TestStructure is never multi-cable. Otherwise a block is multi-cable with
            // more than two entries, or with exactly two whose names differ once every "a" is
            // removed from the first and every "b" from the second. "1a" and "1b" both become "1"
            // and count as one cable, while "1a" and "2b" give "1" and "2" and count as two.
            return testBlock.Specification.Procedures[0].TestStructure != null &&
                ((testBlock.Specification.Procedures[0].TestStructure.Count() > 2) ||
                (testBlock.Specification.Procedures[0].TestStructure.Count() == 2 &&
                (testBlock.Specification.Procedures[0].TestStructure[0].Name.Replace("a", string.Empty) !=
                testBlock.Specification.Procedures[0].TestStructure[1].Name.Replace("b", string.Empty))));
        }
    }
}
