// Stand-in for Cybevel.Core.WPF.Services.WPFSynchronizationService of the maker's core library.
using System.Windows;
using System.Windows.Threading;
using Cybevel.Core.Threading;

namespace Cybevel.Core.WPF.Services
{
    /// <summary>
    /// Runs work on the dispatcher of the WPF application: directly when already on its thread, otherwise queued to it.
    /// </summary>
    public class WPFSynchronizationService : ISynchronizationService
    {
        private readonly Dispatcher dispatcher = Application.Current.Dispatcher;

        public Task RunAsync(Func<Task> action)
        {
            return dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public Task<T> RunAsync<T>(Func<Task<T>> action)
        {
            return dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();
        }
    }
}
