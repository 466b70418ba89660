using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;
using CableAssembly.Messages.Status;

namespace CableAssembly.Models.Testing
{
    /// <summary>
    /// Represents a test. This part turns the statuses reported by the test block runners into status messages.
    /// </summary>
    internal partial class Test
    {
        /// <inheritdoc/>
        public void Report(ITestBlockStatus status)
        {
            // Like the result reports, the message is sent on the runner's thread; receivers that
            // touch the UI are responsible for marshalling. Each message checks the status kind,
            // so every kind is paired with exactly one message.
            switch (status.Status)
            {
                case EStatus.None:
                    {
                        // None ends every run. After a reference run it means the reference was
                        // completed (an aborted reference ends with Aborted instead), so the
                        // referenced block is tracked before listeners are told.
                        EMeasurementMode measurementMode = this.runningReference ? EMeasurementMode.Reference : EMeasurementMode.Measurement;

                        if (this.runningReference)
                        {
                            this.referenceTracker.TrackReference(this.TestBlock);
                            this.logger.LogInformation("Reference tracked for test block {testBlock}. Test Block UUID: {UUID}", this.TestBlock.Name, this.TestBlock.UUID);
                            this.runningReference = false;
                        }

                        this.messenger.Send(new NoTestStatusMessage((TestBlockStatus)status, measurementMode));
                        break;
                    }

                case EStatus.WaitingForStart:
                    this.messenger.Send(new WaitingForStartStatusMessage((RealTimeStatus)status));
                    break;

                case EStatus.DUTResultsAlreadyExist:
                    // A preset answer is given to the runner directly, so the operator is not asked.
                    if (!this.TryAnswerDUTResultsAlreadyExistStatus((DUTResultsAlreadyExistStatus)status))
                    {
                        this.messenger.Send(new DUTResultsAlreadyExistStatusMessage((DUTResultsAlreadyExistStatus)status));
                    }

                    break;

                case EStatus.ConfigureReference:
                    this.messenger.Send(new ConfigureReferenceStatusMessage((ConfigureReferenceStatus)status));
                    break;

                case EStatus.Running:
                    this.messenger.Send(new RunningStatusMessage((TestBlockStatus)status));
                    break;

                case EStatus.Paused:
                    this.messenger.Send(new PausedStatusMessage((PausedStatus)status));
                    break;

                case EStatus.RealTime:
                    this.messenger.Send(new RealTimeStatusMessage((RealTimeStatus)status));
                    break;

                case EStatus.TestingDUT:
                    this.messenger.Send(new TestingDUTStatusMessage((TestingDUTStatus)status));
                    break;

                case EStatus.TestingCable:
                    this.messenger.Send(new TestingCableStatusMessage((TestingCableStatus)status));
                    break;

                case EStatus.TestingPolarityCable:
                    this.messenger.Send(new TestingPolarityCableStatusMessage((TestingPolarityCableStatus)status));
                    break;

                case EStatus.TestingPolarityFiber:
                    this.messenger.Send(new TestingPolarityFibersStatusMessage((TestingPolarityFibersStatus)status));
                    break;

                case EStatus.CableFailed:
                    this.messenger.Send(new CableFailedStatusMessage((CableFailedStatus)status));
                    break;

                case EStatus.PolarityFailed:
                    this.messenger.Send(new PolarityFailedStatusMessage((TestBlockStatus)status));
                    break;

                case EStatus.SavePartialResults:
                    this.messenger.Send(new SavePartialResultsStatusMessage((SavePartialResultStatus)status));
                    break;

                case EStatus.Finished:
                    this.messenger.Send(new FinishedStatusMessage((IFinishedStatus)status));
                    break;

                case EStatus.Aborted:
                    // An aborted reference is not tracked.
                    this.runningReference = false;
                    this.messenger.Send(new TestAbortedStatusMessage((TestBlockStatus)status));
                    break;

                case EStatus.Error:
                    this.messenger.Send(new ErrorStatusMessage((ErrorStatus)status));
                    break;

                default:
                    throw new NotImplementedException(catalogProvider.CurrentCatalog.GetString("Support for given status has not been implemented."));
            }
        }

        /// <summary>
        /// Answers a DUT results already exist status with the answer set by <see cref="SetLoadExistingResults(bool?)"/>.
        /// </summary>
        /// <param name="status">The status to answer.</param>
        /// <returns>True if the status was answered, false if the operator must be asked.</returns>
        private bool TryAnswerDUTResultsAlreadyExistStatus(DUTResultsAlreadyExistStatus status)
        {
            if (this.loadExistingResults == null)
            {
                return false;
            }

            ETestBlockAction action = this.loadExistingResults.Value ? ETestBlockAction.LoadExistingResults : ETestBlockAction.SkipLoadingExistingResults;

            // Results from another test plan are only offered Continue or Abort, which the preset
            // answer does not cover.
            if (!status.AvailableActions.Contains(action))
            {
                return false;
            }

            this.logger.LogInformation("Answering existing results for DUT {serialNumber} with {action}.", this.DUTSerialNumber, action);
            // The answer was given for one DUT, so it is used once.
            this.ClearLoadExistingResults();
            this.PerformAction(new TestBlockAction(action));
            return true;
        }
    }
}
