// Stand-in for Cybevel.Core.Localization.CatalogProvider of the maker's core library.
using System.Globalization;
using System.IO;
using Cybevel.Core.Globalization;
using NGettext;

namespace Cybevel.Core.Localization
{
    /// <summary>
    /// Loads the NGettext catalog of one domain for the culture of an <see cref="ICultureService"/>, from
    /// <c>locale/&lt;culture&gt;/LC_MESSAGES/&lt;domain&gt;.mo</c> beside the application. Without such a file the
    /// catalog returns the source strings. A culture change loads the catalog of the new culture.
    /// </summary>
    public class CatalogProvider : ICatalogProvider, IObserver<CultureInfo>
    {
        private static readonly string LocaleDirectory = Path.Combine(AppContext.BaseDirectory, "locale");

        private readonly string domain;
        private readonly ObserverList<ICatalog> observers = new ObserverList<ICatalog>();
        private volatile ICatalog currentCatalog;

        /// <param name="domain">The name of the <c>.mo</c> files, without extension.</param>
        /// <param name="cultureService">Followed through a weak subscription, so it does not keep this provider alive.</param>
        public CatalogProvider(string domain, ICultureService cultureService)
        {
            this.domain = domain;
            currentCatalog = LoadCatalog(cultureService.CurrentCulture);
            cultureService.WeakSubscribe(this);
        }

        public ICatalog CurrentCatalog => currentCatalog;

        public void Subscribe(IObserver<ICatalog> observer) => observers.Add(observer, weak: false);

        public void Unsubscribe(IObserver<ICatalog> observer) => observers.Remove(observer);

        public void WeakSubscribe(IObserver<ICatalog> observer) => observers.Add(observer, weak: true);

        void IObserver<CultureInfo>.Update(CultureInfo value)
        {
            currentCatalog = LoadCatalog(value);
            observers.Notify(currentCatalog);
        }

        /// <summary>
        /// NGettext looks for the file under the full culture name first (de-DE), then under the language (de).
        /// </summary>
        private ICatalog LoadCatalog(CultureInfo culture)
        {
            return new Catalog(domain, LocaleDirectory, culture);
        }
    }
}
