/*
 * Wraps per-cable states and derives one aggregate. It is NoResults when the list is empty or no
 * cable has results, FullResults when every cable is full, and PartialResults for any mix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybevel.TestPlanAutomation.Analysis
{
	class ResultsStateWithDetails<T> where T : class
	{
		public ResultsStateWithDetails(IReadOnlyList<CableResultsState<T>> cableResultStates)
		{
			CableResultStates = cableResultStates ?? throw new ArgumentNullException(nameof(cableResultStates));
			
			// The empty case is tested first because All is true on an empty list, which would
			// otherwise make it FullResults.
			if (CableResultStates.Count == 0 || CableResultStates.All(cableResultsState => cableResultsState.ResultsState == EResultsState.NoResults))
			{
				ResultsState = EResultsState.NoResults;
			}
			else if (CableResultStates.All(cableResultsState => cableResultsState.ResultsState == EResultsState.FullResults))
			{
				ResultsState = EResultsState.FullResults;
			}
			else
			{
				ResultsState = EResultsState.PartialResults;
			}
		}
		
		public EResultsState ResultsState { get; private set; }
		public IReadOnlyList<CableResultsState<T>> CableResultStates { get; private set; }
	}
}
