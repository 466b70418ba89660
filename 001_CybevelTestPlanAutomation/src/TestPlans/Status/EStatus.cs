/*
 * Lists the status values reported through ITestBlockStatus and held in the runner core's Status
 * property.
 */
namespace Cybevel.TestPlanAutomation.TestPlans.Status
{
    /// <summary>
    /// Defines options for specifying status.
    /// </summary>
    public enum EStatus
    {       
        #region Options

        /// <summary>
        /// None is the first member, with value zero, so an unassigned status holds it.
        /// </summary>
        None,
        WaitingForStart,
        DUTResultsAlreadyExist,
        ConfigureReference,
        Running,
        Paused,
        RealTime,
        TestingDUT,
        TestingCable,
        TestingPolarityCable,
        TestingPolarityFiber,
        CableFailed,
        PolarityFailed,
        SavePartialResults,
        Finished,        
        Aborted,
        Error

        #endregion
    }
}
