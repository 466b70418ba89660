/*
 * Holds the outcome of an advanced-specification check: whether the test block can run, and a
 * read-only list of the expressions that could not be evaluated, copied with ToList when the
 * object is built.
 */
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models
{
    internal class CanEvaluateTestBlockAdvancedSpecificationsDetails
    {
        public CanEvaluateTestBlockAdvancedSpecificationsDetails(bool stationCanRunTestBlock, IEnumerable<string> advancedSpecificationsThatCannotBeEvaluated)
        {
            this.CanEvaluateTestBlockAdvancedSpecifications = stationCanRunTestBlock;
            this.AdvancedSpecificationsThatCannotBeEvaluated = advancedSpecificationsThatCannotBeEvaluated.ToList();
        }

        public bool CanEvaluateTestBlockAdvancedSpecifications { get; private set; }

        public IReadOnlyList<string> AdvancedSpecificationsThatCannotBeEvaluated { get; private set; }
    }
}
