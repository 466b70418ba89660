/*
 * Result-state values: two public block-level outcomes, the detailed one splitting existing
 * results into complete and incomplete, and two internal per-cable states used during analysis.
 */
namespace Cybevel.TestPlanAutomation.Analysis
{
	public enum EDUTResultsStateForTestBlock
	{
		DUTResultsExistForTestBlock,
		NoDUTResultsExistForTestBlock,
		DUTResultsExistForDifferentTestPlan
	}

	public enum EFullDUTResultsStateForTestBlock
	{
		DUTResultsExistForTestBlock_TestComplete,
		DUTResultsExistForTestBlock_TestIncomplete,
		NoDUTResultsExistForTestBlock,
		DUTResultsExistForDifferentTestPlan
	}
	
	internal enum EResultsState {NoResults, PartialResults, FullResults}
	internal enum EPassFailState {None, Pass, Fail}
}
