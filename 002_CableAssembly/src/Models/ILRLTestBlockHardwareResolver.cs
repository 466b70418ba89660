/*
 * Decides whether IL/RL meters can run an IL/RL test block and explains each refusal with a
 * message from the current catalog. A single device goes through an ordered chain of checks: meter
 * type, initialization, combined polarity support, wavelengths, switches, detectors, IL
 * resolution, RL mode and length mode. The first failing check returns its message, so later
 * checks never run. The station-level method runs that chain for every meter in the station and
 * passes if any meter passes. Several checks read only the first procedure of the block's
 * specification.
 */
using CableAssembly.Models.Testing;
using Cybevel.Core.Localization;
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
    internal class ILRLTestBlockHardwareResolver : ITestBlockSpecificHardwareResolver
    {
        public ILRLTestBlockHardwareResolver(SwitchHardwareResolver switchHardwareResolver, ICatalogProvider catalogProvider)
        {
            this.switchHardwareResolver = switchHardwareResolver;
            this.catalogProvider = catalogProvider;
        }

        /// <summary>
        /// A thin wrapper that drops the message; HardwareResolver calls it for its yes/no answers.
        /// </summary>
        public bool CanDeviceRunTestBlock(IDevice device, TestBlock testBlock)
        {
            return DetailedCanDeviceRunTestBlock(device, testBlock).DeviceCanRunTestBlock;
        }

        private CanDeviceRunTestBlockDetails DetailedCanDeviceRunTestBlock(IDevice device, TestBlock testBlock)
        {
            // The as-cast gives null for a device that is not a meter, but rlm is only used after
            // IsRLMDevice has already returned for that case.
            IRLM rlm = device as IRLM;

            // This type check throws before any hardware check, so callers must send only IL/RL
            // blocks here.
            if(testBlock.Type != ETestBlockType.ILRL)
            {
                throw new ArgumentException("Only IL/RL test blocks are supported.");
            }

            if (IsRLMDevice(device) == false)
            {
                string details = catalogProvider.CurrentCatalog.GetString("The device is not an IL/RL meter. The test block requires an IL/RL meter to run.");
                return new CanDeviceRunTestBlockDetails(device, false, details);
            }

            if(rlm.IsInitialized == false)
            {
                string text = catalogProvider.CurrentCatalog.GetString("The IL/RL meter is not initialized.");
                return new CanDeviceRunTestBlockDetails(rlm, false, text);
            }

            // A block that combines polarity with IL/RL is accepted only on a device that also
            // implements IRDSP; plain meters fail here.
            if(IsRDSPDevice(device) == false)
            {
                if(testBlock.TestPlanPolarityWithILRL == true)
                {
                    string text = catalogProvider.CurrentCatalog.GetString("The IL/RL meter cannot run tests with combined polarity and IL/RL. The test block requires an RD-SP to run.");
                    return new CanDeviceRunTestBlockDetails(rlm, false, text);
                }
            }

            if(RLMHasTestBlockWavelengths(rlm, testBlock) == false)
            {
                return CreateMissingWavelengthsDetails(rlm, testBlock);
            }

            // Switch checks are handed to the switch resolver, which also receives the meter name.
            // On failure its result is returned unchanged, so its own message reaches the caller.
            CanDeviceRunTestBlockDetails switchDetails = switchHardwareResolver.RLMHasTestBlockSwitchesWithDetails(rlm, testBlock, rlm.Name);

            if(switchDetails.DeviceCanRunTestBlock == false)
            {
                return switchDetails;
            }

            // The detector, IL resolution, RL mode and length mode checks follow in this order,
            // and each failure builds its message through the matching Create method.
            if(RLMHasDetectors(rlm, testBlock) == false)
            {
                return CreateRLMDoesNotHaveDetectorsDetails(rlm, testBlock);
            }

            if(RLMSupportsILResolution(rlm, testBlock) == false)
            {
                return CreateRLMDoesNotSupportILResolutionDetails(rlm, testBlock);
            }

            if(RLMSupportsRLMode(rlm, testBlock) == false)
            {
                return CreateRLMDoesNotSupportRLModeDetails(rlm, testBlock);
            }

            if(RLMSupportsLengthMode(rlm, testBlock) == false)
            {
                return CreateRLMDoesNotSupportLengthModeDetails(rlm, testBlock);
            }

            string details2 = catalogProvider.CurrentCatalog.GetString("The IL/RL meter can run the test block.");
            return new CanDeviceRunTestBlockDetails(rlm, true, details2);
        }

        public CanStationRunTestBlockDetails DetailedCanStationRunTestBlock(TestStation testStation, TestBlock testBlock)
        {
            // Devices that are not meters are filtered out first, so they never appear in the
            // per-device results.
            IEnumerable<IDevice> rlms = testStation.Station.Devices.Where(device => device is IRLM);

            if(testBlock.Type != ETestBlockType.ILRL)
            {
                throw new ArgumentException("Only IL/RL test blocks are supported.");
            }

            // With no meters, the result carries a general message, one sub-detail and an empty
            // device list.
            if(rlms.Count() == 0)
            {
                string details1 = catalogProvider.CurrentCatalog.GetString("The station cannot run the test block.");
                string subDetail = catalogProvider.CurrentCatalog.GetString("The station does not have any IL/RL meters.");
                return new CanStationRunTestBlockDetails(false, details1, new List<string>() { subDetail }, new List<CanDeviceRunTestBlockDetails>());
            }

            // Lazy projection: Any below stops at the first passing meter, and ToList then runs
            // the chain again for every meter, so the returned list covers all meters.
            IEnumerable<CanDeviceRunTestBlockDetails> canRunTestBlockDetails = rlms.Select(device =>
            {
                return DetailedCanDeviceRunTestBlock(device, testBlock);
            });

            bool anyRLMCanRunTestBlock = canRunTestBlockDetails.Any(canRLMRunTestBlockDetails => canRLMRunTestBlockDetails.DeviceCanRunTestBlock == true);

            // The station passes if at least one meter passes; the results of failing meters are
            // still included.
            if(anyRLMCanRunTestBlock == true)
            {
                string details = catalogProvider.CurrentCatalog.GetString("The station can run the test block.");
                return new CanStationRunTestBlockDetails(true, details, new List<string>(), canRunTestBlockDetails.ToList());
            }

            string details2 = catalogProvider.CurrentCatalog.GetString("The station cannot run the test block.");
            return new CanStationRunTestBlockDetails(false, details2, new List<string>(), canRunTestBlockDetails.ToList());
        }
        
        private bool RLMHasTestBlockWavelengths(IRLM rlm, TestBlock testBlock)
        {
            // Except is a set difference: required wavelengths minus the meter's wavelengths.
            // Example: required [10, 20] and meter [10] gives {20}, so the check fails. Duplicates
            // in the requirement don't change the outcome.
            IEnumerable<int> missingWavelengths = testBlock.Specification.Procedures.First().Wavelengths.Except(rlm.Wavelengths);

            if(missingWavelengths.Count() == 0)
            {
                return true;
            }

            return false;
        }

        private bool RLMHasDetectors(IRLM rlm, TestBlock testBlock)
        {
            // Every optical path in the first procedure's fiber map must name a detector index
            // that the meter has. An empty map passes.
            return testBlock.Specification.Procedures.First().FiberToOpticalPathMap.Values.All(opticalPath => rlm.Detectors.Any(detector => detector.Index == opticalPath.Detector));
        }

        private bool RLMSupportsILResolution(IRLM rlm, TestBlock testBlock)
        {
            // Only three-digit IL resolution requires rlm.SupportsILResolution; any other setting
            // passes without the meter's IL-resolution support.
            return testBlock.ParentTestPlan.WizardData.Equipment.ILResolution != EResolution.ThreeDigit || rlm.SupportsILResolution;
        }

        /// <summary>
        /// Only the first procedure's RL mode is checked against the meter's supported list.
        /// </summary>
        private bool RLMSupportsRLMode(IRLM rlm, TestBlock testBlock) => rlm.SupportedRLModes.Contains(testBlock.Specification.Procedures.First().RLMode);

        /// <summary>
        /// The specification's assembly length is compared against the meter's supported length
        /// modes.
        /// </summary>
        private bool RLMSupportsLengthMode(IRLM rlm, TestBlock testBlock) => rlm.SupportedLengthModes.Contains(testBlock.Specification.AssemblyLength);

        private bool IsRLMDevice(IDevice device) => device is IRLM;

        private bool IsRDSPDevice(IDevice device) => device is IRDSP;

        /// <summary>
        /// Shows the required and the available wavelengths side by side; both lists are formatted
        /// by GetWavelengthsText.
        /// </summary>
        private CanDeviceRunTestBlockDetails CreateMissingWavelengthsDetails(IRLM rlm, TestBlock testBlock)
        {
            string details = catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not have the required wavelengths. Test block requires {0}. The meter has {1}.",
                                                                      GetWavelengthsText(testBlock.Specification.Procedures.First().Wavelengths),
                                                                      GetWavelengthsText(rlm.Wavelengths));
            return new CanDeviceRunTestBlockDetails(rlm, false, details);
        }

        private CanDeviceRunTestBlockDetails CreateRLMDoesNotHaveDetectorsDetails(IRLM rlm, TestBlock testBlock)
        {
            // Distinct removes repeated detector indexes, so each number appears once in the
            // message.
            int[] testBlockDetectors = testBlock.Specification.Procedures.First().FiberToOpticalPathMap.Values.Select(val => val.Detector).Distinct().ToArray();
            int[] rlmDetectorIndexes = rlm.Detectors.Select(val => val.Index).Distinct().ToArray();
            // The message is built from up to three catalog sentences, with singular or plural
            // wording chosen by the counts.
            string details = "";

            // The first sentence depends on how many detectors the meter has: none, one or
            // several.
            if(rlmDetectorIndexes.Length == 0)
            {
                details += catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not contain any detectors. ");
            }
            else if(rlmDetectorIndexes.Length == 1)
            {
                details += catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not have the correct detector. ");
            }
            else
            {
                details += catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not have the correct detectors. ");
            }

            if(testBlockDetectors.Length == 1)
            {
                details += catalogProvider.CurrentCatalog.GetString("The test block requires detector {0}. ", string.Join(", ", testBlockDetectors));
            }
            else
            {
                details += catalogProvider.CurrentCatalog.GetString("The test block requires detectors {0}. ", string.Join(", ", testBlockDetectors));
            }

            // When the meter has no detectors the last sentence is left out. Example: required {1,
            // 2} and meter {1} gives the "correct detector" wording, then "requires detectors 1,
            // 2" and "has detector 1".
            if(rlmDetectorIndexes.Length == 1)
            {
                details += catalogProvider.CurrentCatalog.GetString("The meter has detector {0}.", string.Join(", ", rlmDetectorIndexes));
            }
            else if(rlmDetectorIndexes.Length > 0)
            {
                details += catalogProvider.CurrentCatalog.GetString("The meter has detectors {0}.", string.Join(", ", rlmDetectorIndexes));
            }

            return new CanDeviceRunTestBlockDetails(rlm, false, details);
        }

        private CanDeviceRunTestBlockDetails CreateRLMDoesNotSupportILResolutionDetails(IRLM rlm, TestBlock testBlock)
        {
            // The meter's firmware version is inserted as the meter reports it.
            string details = catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not support the test block's required IL resolution. The test block requires 3 digit resolution. The meter must have firmware version 02.03.00 or later to support 3 digit IL resolution. The meter has firmware version {0}.",
                                                                      rlm.FirmwareVersion);
            return new CanDeviceRunTestBlockDetails(rlm, false, details);
        }

        private CanDeviceRunTestBlockDetails CreateRLMDoesNotSupportRLModeDetails(IRLM rlm, TestBlock testBlock)
        {
            string details = catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not support the test block's required RL mode. The test block requires {0}. The meter has {1}.",
                                                                      GetRLModeText(testBlock.Specification.Procedures.First().RLMode),
                                                                      GetRLModesText(rlm.SupportedRLModes));

            // When a multimode meter is asked for standard RL mode, one extra sentence naming a
            // required meter model is appended.
            if((rlm.Fiber.FiberType == EFiberType.MultiMode) && (testBlock.Specification.Procedures.First().RLMode == ERLMode.StandardMode))
            {
                details += " " + GetRLM110RequiredText();
            }

            return new CanDeviceRunTestBlockDetails(rlm, false, details);
        }

        private CanDeviceRunTestBlockDetails CreateRLMDoesNotSupportLengthModeDetails(IRLM rlm, TestBlock testBlock)
        {
            string details = catalogProvider.CurrentCatalog.GetString("The IL/RL meter does not support the test block's required length mode. The test block requires {0}. The meter has {1}.",
                                                                      GetLengthModeText(testBlock.Specification.AssemblyLength),
                                                                      GetLengthModesText(rlm.SupportedLengthModes));

            // The same extra sentence is appended when a multimode meter is asked for the 100 m
            // length mode.
            if((rlm.Fiber.FiberType == EFiberType.MultiMode) && (testBlock.Specification.AssemblyLength == ELengthMode.OneHundredMeters))
            {
                details += " " + GetRLM110RequiredText();
            }

            return new CanDeviceRunTestBlockDetails(rlm, false, details);
        }

        private string GetWavelengthsText(List<int> wavelengths)
        {
            string text = string.Empty;

            foreach(int wavelength in wavelengths)
            {
                text += wavelength.ToString() + ", ";
            }

            // Each value is followed by ", " and the last two characters are trimmed off. Example:
            // [10, 20] builds "10, 20, " and returns "10, 20". An empty list makes Substring
            // receive a length of -2, which throws ArgumentOutOfRangeException.
            text = text.Substring(0, text.Length - 2);

            return text;
        }

        private string GetRLModesText(IReadOnlyList<ERLMode> rlModes)
        {
            // Joins the display names with ", "; any mode without a name throws from
            // GetRLModeText.
            return string.Join(", ", rlModes.Select(rlMode => GetRLModeText(rlMode)));
        }

        private string GetRLModeText(ERLMode rlMode)
        {
            // These display names are literals that are not passed through the catalog. Any other
            // mode throws NotImplementedException.
            return rlMode switch
            {
                ERLMode.SuperFastMode => "Fast",
                ERLMode.StandardMode => "Standard",
                _ => throw new NotImplementedException(),
            };
        }

        private string GetLengthModesText(IReadOnlyList<ELengthMode> lengthModes)
        {
            return string.Join(", ", lengthModes.Select(lengthMode => GetLengthModeText(lengthMode)));
        }

        private string GetLengthModeText(ELengthMode lengthMode)
        {
            // Maps each length mode to its display label; any other value throws
            // NotImplementedException.
            return lengthMode switch
            {
                ELengthMode.OneHundredMeters => "< 100m",
                ELengthMode.FiveHundredMeters=> "< 500m",
                ELengthMode.OneThousandFiveHundredMeters => "< 1500m",
                ELengthMode.TwoHundredFeet => "< 4000m",
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Used by both the RL mode and the length mode messages, which append it after a space.
        /// </summary>
        private string GetRLM110RequiredText()
        {
            return catalogProvider.CurrentCatalog.GetString("An RLM-110 is required.");
        }

        /// <summary>
        /// Both come from the constructor. Through HardwareResolver, the switch resolver is the
        /// same instance the polarity resolver uses.
        /// </summary>
        private SwitchHardwareResolver switchHardwareResolver;
        private ICatalogProvider catalogProvider;
    }
}
