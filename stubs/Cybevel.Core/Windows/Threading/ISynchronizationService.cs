// Stand-in for Cybevel.Core.Threading.ISynchronizationService of the maker's core library.
namespace Cybevel.Core.Threading
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface ISynchronizationService
    {
        Task RunAsync(Func<Task> action);

        Task<T> RunAsync<T>(Func<Task<T>> action);
    }
}
