// Stand-in for Cybevel.Core.Messages.NavigatedMessage of the maker's core library.
using Cybevel.Core.ViewModel;

namespace Cybevel.Core.Messages
{
    /// <summary>
    /// Sent through the messenger once a view model's view is shown in a presenter region.
    /// </summary>
    public class NavigatedMessage
    {
        internal NavigatedMessage(IViewModel destination, string tag)
        {
            Destination = destination;
            Tag = tag;
        }

        /// <summary>
        /// The view model navigated to.
        /// </summary>
        public IViewModel Destination { get; }

        /// <summary>
        /// The name of the presenter region it is shown in.
        /// </summary>
        public string Tag { get; }
    }
}
