/*
 * Internal exception, so only this assembly can throw it or catch it by type; like the others, it
 * holds just a message and an optional inner exception.
 */
using System;

namespace Cybevel.TestPlanAutomation.Exceptions
{
    internal class EvaluatingAdvancedSpecificationFailedException : Exception
    {
        public EvaluatingAdvancedSpecificationFailedException()
        {
        }

        public EvaluatingAdvancedSpecificationFailedException(string message)
            : base(message)
        {
        }

        public EvaluatingAdvancedSpecificationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
