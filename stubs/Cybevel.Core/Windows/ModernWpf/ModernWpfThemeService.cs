// Stand-in for Cybevel.Core.ModernWpf.ModernWpfThemeService of the maker's core library.
using Cybevel.Core.Theming;

namespace Cybevel.Core.ModernWpf
{
    /// <summary>
    /// Sets the theme through ModernWpf's theme manager (System follows Windows) and tells the observers.
    /// </summary>
    public class ModernWpfThemeService : IThemeService
    {
        private readonly ObserverList<EApplicationTheme> observers = new ObserverList<EApplicationTheme>();

        public void SetApplicationTheme(EApplicationTheme theme)
        {
            global::ModernWpf.ThemeManager.Current.ApplicationTheme = theme switch
            {
                EApplicationTheme.Light => global::ModernWpf.ApplicationTheme.Light,
                EApplicationTheme.Dark => global::ModernWpf.ApplicationTheme.Dark,
                _ => null,
            };
            observers.Notify(theme);
        }

        public void Subscribe(IObserver<EApplicationTheme> observer) => observers.Add(observer, weak: false);

        public void Unsubscribe(IObserver<EApplicationTheme> observer) => observers.Remove(observer);

        public void WeakSubscribe(IObserver<EApplicationTheme> observer) => observers.Add(observer, weak: true);
    }
}
