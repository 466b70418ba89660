/*
 * Extends RunnerCore with one read-only property, LegacyDatabase, which holds the MS12001Database
 * given to the constructor. All other behaviour is inherited unchanged from the base class.
 */
using Cybevel.Core.Localization;
using Cybevel.Core.Threading;
using Cybevel.TestPlanAutomation.Legacy;

namespace Cybevel.TestPlanAutomation.Runners.Core;

internal class RunnerCoreWithLegacySupport(
    MS12001Database legacyDatabase,
    IResettableCancellationTokenSourceProvider internalCancellationTokenSourceProvider,
    IActionBufferProvider actionBufferProvider,
    ICatalogProvider catalogProvider) : RunnerCore(internalCancellationTokenSourceProvider, actionBufferProvider, catalogProvider), IRunnerCoreWithLegacySupport
{
    public MS12001Database LegacyDatabase { get; private set; } = legacyDatabase;
}
