// Stand-in for Cybevel.Core.Presentation.PresenterMap<TView> of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// The presenter of each region name. A name without a presenter of its own stands for the default region.
    /// </summary>
    public class PresenterMap<TView> : IPresenterMap<TView>
    {
        private readonly string defaultTag;
        private readonly Dictionary<string, IPresenter<TView>> presenters = new Dictionary<string, IPresenter<TView>>();

        /// <param name="defaultTag">The region used for names that have no presenter.</param>
        public PresenterMap(string defaultTag)
        {
            this.defaultTag = defaultTag;
        }

        public void Add(IPresenter<TView> presenter, string tag)
        {
            presenters.Add(tag, presenter);
        }

        /// <exception cref="KeyNotFoundException">Neither the region nor the default region has a presenter.</exception>
        internal IPresenter<TView> GetPresenter(string tag)
        {
            return presenters.TryGetValue(tag, out IPresenter<TView>? presenter) ? presenter : presenters[defaultTag];
        }
    }
}
