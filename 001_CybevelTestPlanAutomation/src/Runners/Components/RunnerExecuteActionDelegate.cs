using System;
using System.Linq;
using Cybevel.TestPlanAutomation.Runners.Core;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Cybevel.TestPlanAutomation.Runners.Components
{
   /// <summary>
   /// Delegate used to wrap the execution of an action into the current runner, but checking
   /// that the action is supported and performing specific state checks if needed for specific actions.
   /// </summary>
   internal class RunnerExecuteActionDelegate
   {
      private readonly IRunnerComponentsProvider runnerComponentsProvider;
      private readonly TestSummaryStateActionsRunner testSummaryStateActionsRunner;
      private readonly RealTimeActionsRunner realTimeActionsRunner;

      /// <summary>
      /// Creates a new instance of the <see cref="RunnerExecuteActionDelegate"/> class.
      /// </summary>
      /// <param name="runnerComponentsProvider">Provider from which shared runner components will be shared.</param>
      /// <param name="testSummaryStateActionsRunner"><see cref="TestSummaryStateActionsRunner"/> instance.</param>
      /// <param name="realTimeActionsRunner"><see cref="RealTimeActionsRunner"/> instance. Using null means support for real-time
      /// actions won't be added.</param>
      public RunnerExecuteActionDelegate(IRunnerComponentsProvider runnerComponentsProvider, TestSummaryStateActionsRunner testSummaryStateActionsRunner, RealTimeActionsRunner realTimeActionsRunner = null)
      {
         this.runnerComponentsProvider = runnerComponentsProvider;
         this.testSummaryStateActionsRunner = testSummaryStateActionsRunner;
         this.realTimeActionsRunner = realTimeActionsRunner;
      }

      /// <summary>
      /// Executes an action of the provided runner, first checking that the action is supported by the provided supported actions.
      /// </summary>
      public void ExecuteAction(System.Collections.Generic.IReadOnlyList<ETestBlockAction> supportedActions, ITestBlockAction action)
      {
         // The generic support check runs first, so an action the runner does not support is
         // rejected before any cable or fiber state is consulted.
         runnerComponentsProvider.CurrentRunnerCore.ThrowExceptionIfUnsupportedAction(supportedActions, action);

         // Only cables still listed as retryable pass; an index outside the list, including an
         // out-of-range one, is rejected with an ArgumentException before anything runs.
         if (action is RetryCableAction retryCableAction && !testSummaryStateActionsRunner.RetryableCables.Contains(retryCableAction.CableIndex))
         {
            throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("The specified cable cannot be retried. The cable has already hit the maximum allowed retry attempts or has already passed and retry failed channels only is enabled. Cable index: {0}.", retryCableAction.CableIndex));
         }

         // Polarity cables are checked against their own retryable list, separate from the
         // insertion-loss cable list.
         if (action is RetryPolarityAction retryPolarityAction && !testSummaryStateActionsRunner.RetryablePolarityCables.Contains(retryPolarityAction.PolarityCableIndex))
         {
            throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("The specified polarity cable cannot be retried. The cable has already passed and retry failed channels only is enabled. Cable index: {0}.", retryPolarityAction.PolarityCableIndex));
         }

         // This check dereferences realTimeActionsRunner, so a ChangeFiberAction is only valid
         // when a real-time runner was supplied to the constructor.
         if (action is ChangeFiberAction changeFiberAction && !realTimeActionsRunner.AvailableFibers.Contains(changeFiberAction.Fiber))
         {
            throw new ArgumentException(runnerComponentsProvider.CurrentRunnerCore.CatalogProvider.CurrentCatalog.GetString("Cannot change to the specified fiber in the current execution state. Fiber: {0}.", changeFiberAction.Fiber));
         }

         // Execution is reached only after every state check passed, so a rejected action leaves
         // the runner state untouched.
         runnerComponentsProvider.CurrentRunnerCore.ExecuteAction(supportedActions, action);
      }
   }
}
