// Stand-in for Cybevel.Core.Proxy.RecordingInterceptor of the maker's core library.
using Castle.DynamicProxy;
using System.Reflection;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// Sends every call on to the proxy's target and records the target calls, with their outcome, into a call
    /// trace. A synchronous call is put in the trace when it starts, an asynchronous one when its task ends, so
    /// a call that waits for a user action lands after the action that released it.
    /// </summary>
    /// <param name="id">The name of the proxied object in the trace.</param>
    /// <param name="callTrace">The trace to record into.</param>
    /// <param name="targetCalls">The method names to record; null records every call.</param>
    public class RecordingInterceptor(string id, CallTrace<CallRecord> callTrace, List<string>? targetCalls) : ITargetedInterceptor
    {
        public bool IsTarget(MethodInfo method)
        {
            return ITargetedInterceptor.IsNamedIn(targetCalls, method);
        }

        void ITargetedInterceptor.InterceptTarget(IInvocation invocation)
        {
            var record = new CallRecord(id, invocation);
            callTrace.Enqueue(record);
            try
            {
                invocation.Proceed();
                record.Result = invocation.ReturnValue;
            }
            catch (Exception e)
            {
                record.SetException(e);
                throw;
            }
            finally
            {
                record.Arguments = CallArgumentsRecord.RecordArguments(invocation);
            }
        }

        void ITargetedInterceptor.InterceptTargetAsynchronous<TResult>(IInvocation invocation)
        {
            invocation.ReturnValue = RecordAsync<TResult>(invocation, invocation.CaptureProceedInfo());
        }

        /// <summary>
        /// Runs the call on the target and records it once its task has ended.
        /// </summary>
        private async Task<TResult> RecordAsync<TResult>(IInvocation invocation, IInvocationProceedInfo proceedInfo)
        {
            var record = new CallRecord(id, invocation);
            try
            {
                proceedInfo.Invoke();
                var task = (Task)invocation.ReturnValue!;
                await task;
                record.Result = task is Task<TResult> taskWithResult ? taskWithResult.Result : null;
            }
            catch (Exception e)
            {
                record.SetException(e);
                throw;
            }
            finally
            {
                callTrace.Enqueue(record);
            }

            return (TResult)record.Result!;
        }
    }
}
