/*
 * Holds one cable's results state and pass/fail verdict, checked once at construction and
 * read-only afterwards.
 */
using System;

namespace Cybevel.TestPlanAutomation.Analysis
{
	class CableResultsState<T> where T : class
	{
		public CableResultsState(T cable, EResultsState resultsState, EPassFailState passFailState)
		{
			// A cable with no results cannot carry a verdict, but PartialResults or FullResults
			// may carry any verdict, including None.
			if (resultsState == EResultsState.NoResults && passFailState != EPassFailState.None)
			{
				throw new ArgumentException($"If there are no results, the pass/fail state must be {EPassFailState.None}.", nameof(passFailState));
			}
					
			Cable = cable ?? throw new ArgumentNullException(nameof(cable));	
			ResultsState = resultsState;
			PassFailState = passFailState;
		}
	
		public T Cable { get; private set; }
		public EResultsState ResultsState { get; private set; }
		public EPassFailState PassFailState { get; private set; }   
    }
}
