// Stand-in for Cybevel.Core.ViewModel.IViewModel of the maker's core library.
namespace Cybevel.Core.ViewModel
{
    /// <summary>
    /// A view model that navigation can show: it has a display name and is told when its view is
    /// navigated to and away from.
    /// </summary>
    public interface IViewModel
    {
        string Name { get; }

        /// <param name="isForwardNavigation"><see langword="false"/> when the view comes back through GoBack.</param>
        Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default);

        /// <param name="isForwardNavigation"><see langword="false"/> when the view is left through GoBack.</param>
        Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default);
    }
}
