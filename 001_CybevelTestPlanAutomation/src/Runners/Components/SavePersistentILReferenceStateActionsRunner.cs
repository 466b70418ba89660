/*
 * Saves the IL references on the RLM device only when it reports that a save is needed, then
 * always moves to the cleanup state. Each failed save is reported through the shared runner core,
 * which returns the chosen action. Continue stops trying, and any other choice re-reports the
 * running status and tries again. A cancelled save stops the loop without an error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cybevel.Hardware.Devices.Polarity;
using Cybevel.Hardware.Devices.Power;
using Cybevel.Hardware.Devices.ReturnLoss;
using Cybevel.Hardware.Exceptions;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
   /// <summary>
   /// State actions runner which implements saving persistent IL reference.
   /// </summary>
   internal class SavePersistentILReferenceStateActionsRunner : IStateActionsRunner
   {
      private readonly IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider;

      /// <summary>
      /// Creates a new <see cref="SavePersistentILReferenceStateActionsRunner"/> instance.
      /// </summary>
      /// <param name="runnerComponentsProvider">Provider from which the runner will obtain shared runner components.</param>
      public SavePersistentILReferenceStateActionsRunner(IRunnerComponentsWithLegacySupportProvider runnerComponentsProvider)
      {
         this.runnerComponentsProvider = runnerComponentsProvider;
      }

      /// <inheritdoc />
      public ETestState TestState => ETestState.SavePersistentILReference;

      /// <inheritdoc />
      public async Task<ETestState> RunStateActionsAndGetNextStateAsync(
         IRLM rlm,
         IPTM ptm,
         TestStateInformation testStateInformation,
         IProgress<ITestBlockStatus> testBlockStatusProgress,
         IProgress<IReadingResult> rlmResultsProgress,
         IProgress<IPolarityResult> ptmResultsProgress,
         CancellationToken cancellationToken
      )
      {
         var retry = true;

         // The cast throws InvalidCastException if rlm does not implement
         // IPowerMeterWithReferencePersistence, so this state needs a persistence-capable meter.
         if (((IPowerMeterWithReferencePersistence) rlm).RequiresILReferenceSave)
         {
            while (retry)
            {
               try
               {
                  // The save waits on the runner core's internal token, not on the
                  // cancellationToken parameter.
                  await ((IPowerMeterWithReferencePersistence) rlm).SaveILReferencesAsync(runnerComponentsProvider.CurrentRunnerCore.InternalCancellationToken);
                  retry = false;
               }
               catch (OperationCanceledException)
               {
                  // Cancellation is swallowed here, so the state still returns Cleanup instead of
                  // propagating the exception.
                  retry = false;
               }
               catch (UnableToPersistILReferenceException ex)
               {
                  var actionOnError = (await runnerComponentsProvider.CurrentRunnerCore.ReportErrorAndGetAction(
                     new ErrorStatus(ex, new[] {ETestBlockAction.Retry, ETestBlockAction.Continue}),
                     testBlockStatusProgress
                  )).Action;

                  // Only Continue ends the loop. Retry, the other offered choice, makes the save
                  // run again.
                  if (actionOnError == ETestBlockAction.Continue)
                  {
                     retry = false;
                  }
                  else
                  {
                     // Switches the reported status back to running before the next save attempt.
                     runnerComponentsProvider.CurrentRunnerCore.ReportRunningStatus(testBlockStatusProgress);
                  }
               }
            }
         }

         // Reached after a successful save, a skipped save, a cancellation or a Continue choice.
         return ETestState.Cleanup;
      }
   }
}
