// Stand-in for Cybevel.Core.Globalization.CultureService of the maker's core library.
using System.Globalization;

namespace Cybevel.Core.Globalization
{
    /// <summary>
    /// Sets the culture of the whole process: the calling thread and every thread started afterwards.
    /// It starts with the UI culture the process has when the service is created.
    /// </summary>
    public class CultureService : ICultureService
    {
        private readonly ObserverList<CultureInfo> observers = new ObserverList<CultureInfo>();
        private volatile CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public CultureInfo CurrentCulture => currentCulture;

        public void SetCulture(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            currentCulture = culture;
            observers.Notify(culture);
        }

        public void Subscribe(IObserver<CultureInfo> observer) => observers.Add(observer, weak: false);

        public void Unsubscribe(IObserver<CultureInfo> observer) => observers.Remove(observer);

        public void WeakSubscribe(IObserver<CultureInfo> observer) => observers.Add(observer, weak: true);
    }
}
