/*
 * Extends the runner core contract with one read-only property that exposes a legacy database
 * object beside all inherited members.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.IniFiles;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal interface IRunnerCoreWithLegacySupport : IRunnerCore
    {
        #region Properties
        public MS12001Database LegacyDatabase { get; }
        #endregion
    }
}
