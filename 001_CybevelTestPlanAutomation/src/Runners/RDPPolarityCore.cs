/*
 * Maps polarity on an RDP device, one cable at a time. InitializePolarityMeterAsync sets mapping
 * mode, sensitivity and zero loss compensation, and opens a mapping session covering every cable.
 * It also stores generated optical paths in a field that RunPolarityAsync later reads, so
 * initialization has to come first. RunPolarityAsync routes each fiber through a PTM- or
 * RLM-specific core, chosen by the first subdevice, collects its data, and turns the collected
 * data into a mapping. Cleanup closes the session only if one is still open.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Devices.Switching;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cybevel.TestPlanAutomation.Runners
{
    internal class RDPPolarityCore : IPolarityCore
    {
        #region Private Fields

        private readonly RLMCore rlmCore;

        private readonly PTMCore ptmCore;

        private readonly IRunnerComponentsProvider runnerComponentsProvider;

        /// <summary>
        /// Filled by InitializePolarityMeterAsync, with one path per fiber across all cables in
        /// structure order.
        /// </summary>
        private IReadOnlyList<FiberOpticalPath> generatedFiberOpticalPaths;

        #endregion Private Fields

        #region Public Constructors

        public RDPPolarityCore(IRunnerComponentsProvider runnerComponentsProvider)
        {
            this.rlmCore = new RLMCore();
            this.ptmCore = new PTMCore();
            this.runnerComponentsProvider = runnerComponentsProvider;
        }

        #endregion Public Constructors

        #region IPolarityCore Methods

        public Task InitializePolarityMeterAsync(IPTM polarityMeter, TestPlan testPlan, IReadOnlyList<PolarityCable> polarityStructure, IProgress<ITestBlockStatus> testBlockStatusProgress)
        {
            // The body runs through the runner core's RunOperationAndHandleErrorsAsync together
            // with the status progress, and that call's task is returned.
            return runnerComponentsProvider.CurrentRunnerCore.RunOperationAndHandleErrorsAsync(async () =>
            {
                var rdp = (polarityMeter as IRDP);
                if(testPlan.TestPlanTemplateID == 2)
                {
                    rdp.SetMappingMode(EMappingMode.Interleave);
                }
                else
                {
                    rdp.SetMappingMode(EMappingMode.Default);
                }
                
                // The null-conditional chain sends missing wizard data or a missing assembly to
                // default sensitivity.
                if (testPlan.WizardData?.Assembly?.TerminationTypeEndB == TestPlans.Wizard.ETerminationType.BareFiber)
                {
                    rdp.SetMappingSensitivity(EMappingSensitivity.High);
                }
                else
                {
                    rdp.SetMappingSensitivity(EMappingSensitivity.Default);
                }
                await rdp.SetLossCompensationAsync(0);
                // Each cable is described by its fiber count and its MappingOffset, not its
                // Offset.
                await rdp.StartMappingPolarityAsync(polarityStructure.Select(polarityCable => new CableInformation(polarityCable.NumberOfFibers, polarityCable.MappingOffset)));
                generatedFiberOpticalPaths = GenerateFiberOpticalPaths(rdp, polarityStructure);
            }, testBlockStatusProgress);
        }

        public async Task<PolarityResult> RunPolarityAsync(IPTM polarityMeter, TestProcedure testProcedure, PolarityCable polarityCable, IProgress<ITestBlockStatus> testBlockStatusProgress, CancellationToken cancellationToken)
        {
            // A zero in the expected mapping becomes null: [2, 0, 1] becomes [2, null, 1].
            IEnumerable<int?> expectedMapping = testProcedure.PolarityMapping.Select(expectedInput => expectedInput == 0 ? null : (int?)expectedInput);
            IRDP rdp = polarityMeter as IRDP;
            IRDPCore rdpCore = GetCore(rdp);
            IReadOnlyList<FiberOpticalPath> opticalPaths;
            // The procedure's own paths are used only when it has a map and the first subdevice is
            // not a PTM. Otherwise the paths from initialization are used.
            if (testProcedure.FiberToOpticalPathMap != null && !(rdp.Subdevices[0] is IPTM))
            {
                opticalPaths = testProcedure.FiberToOpticalPathMap.Values.ToList();
            }
            else
            {
                opticalPaths = generatedFiberOpticalPaths;
            }
            await rdpCore.InitializeImageCollectionAsync(rdp, cancellationToken);

            for (int fiber = 0; fiber < polarityCable.NumberOfFibers; fiber++)
            {
                testBlockStatusProgress.Report(new TestingPolarityFibersStatus(polarityCable.Offset + fiber + 1));

                // Paths are read at Offset plus fiber in a flat list, so a cable at Offset 12 uses
                // paths 12 onward.
                await rdpCore.PrepareOutputForImageCollectionAsync(rdp, opticalPaths[polarityCable.Offset + fiber].Switches, cancellationToken);
                // The fiber number sent to the device is 1-based.
                await rdp.CollectOutputMappingDataAsync(polarityCable.Index, fiber + 1, cancellationToken);
            }

            await rdpCore.CleanupImageCollectionAsync(rdp, cancellationToken);
            // The data collected for this cable index is processed against the whole expected
            // mapping.
            IReadOnlyList<int?> mapping = rdp.ProcessMappingData(polarityCable.Index, expectedMapping);

            // The expected result is the cable's slice: Offset 12 with 12 fibers keeps entries 12
            // through 23.
            return new PolarityResult(testProcedure.PolarityMapping.Skip(polarityCable.Offset).Take(polarityCable.NumberOfFibers).ToList(), mapping, polarityCable.Offset);
        }

        public async Task CleanupPolarityMeterAsync(IPTM polarityMeter)
        {
            var rdp = polarityMeter as IRDP;
            // When no session is open, cleanup makes no device call.
            if (rdp.GetMappingInProgress())
            {
                await rdp.EndMappingPolarityAsync();
            }
        }

        #endregion IPolarityCore Methods

        #region Private Methods

        private IRDPCore GetCore(IRDP rdp)
        {
            // No subdevices gives null, which is not an IPTM, so the RLM core is used.
            if (rdp.Subdevices.FirstOrDefault() is IPTM)
            {
                return ptmCore;
            }

            return rlmCore;
        }

        private IReadOnlyList<FiberOpticalPath> GenerateFiberOpticalPaths(IRDP rdp, IReadOnlyList<PolarityCable> polarityStructure)
        {
            DeviceSwitch polarityStructureSwitch;
            int rdpChannelSwitchIndex = 0;
            List<FiberOpticalPath> fiberOpticalPaths = new List<FiberOpticalPath>();

            // The switch index stays 0 unless the first subdevice is an RLM with a switch whose
            // index is nonzero, in which case the first such switch is used.
            if (rdp.Subdevices[0] is IRLM rlm)
            {
                polarityStructureSwitch = rlm.Switches.FirstOrDefault(switchModule => switchModule.Index != 0);
                if (polarityStructureSwitch != null)
                {
                    rdpChannelSwitchIndex = polarityStructureSwitch.Index;
                }
            }

            for (int polarityCableIndex = 0; polarityCableIndex < polarityStructure.Count; polarityCableIndex++)
            {
                // Channels restart at 1 for each cable on one switch: two 12-fiber cables give 24
                // paths, with channels 1 to 12 twice.
                for (int fiber = 1; fiber <= polarityStructure[polarityCableIndex].NumberOfFibers; fiber++)
                {
                    fiberOpticalPaths.Add(new FiberOpticalPath() { Switches = new List<SwitchAndChannelPair>() { new SwitchAndChannelPair() { SwitchIndex = rdpChannelSwitchIndex, Channel = fiber } } });
                }
            }

            return fiberOpticalPaths;
        }

        #endregion Private Methods
    }
}
