/*
 * Holds the cancellation token source currently in use, which starts as, and returns on Reset to,
 * the base source given at construction. SetCancellationTokenSource replaces it only while the
 * base source is current, so two sets need a Reset between them. Unlike the buffer and component
 * providers, it makes no interface check on the replacement.
 */
using Cybevel.Core.Threading;
using System;

namespace Cybevel.TestPlanAutomation.Runners.Core
{
    internal class ResettableCancellationTokenSourceProvider : IResettableCancellationTokenSourceProvider
    {
        private readonly ResettableCancellationTokenSource baseCancellationTokenSource;
        private ResettableCancellationTokenSource cancellationTokenSource;
        
        public ResettableCancellationTokenSourceProvider(ResettableCancellationTokenSource baseCancellationTokenSource)
        {
            this.baseCancellationTokenSource = baseCancellationTokenSource;
            Reset();
        }

        public ResettableCancellationTokenSource CurrentCancellationTokenSource => cancellationTokenSource;

        public void SetCancellationTokenSource(ResettableCancellationTokenSource cancellationTokenSource)
        {
            // Setting the base source itself passes this check and leaves it current, so a later
            // set is still allowed.
            if (this.cancellationTokenSource != baseCancellationTokenSource)
            {
                throw new InvalidOperationException("Cancellation token source can only be changed when it is the base cancellation token source.");
            }

            this.cancellationTokenSource = cancellationTokenSource;
        }

        public void Reset()
        {
            cancellationTokenSource = baseCancellationTokenSource;
        }
    }
}
