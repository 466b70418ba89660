// Stand-in for Cybevel.Core.Theming.IThemeService of the maker's core library.
namespace Cybevel.Core.Theming
{
    /// <summary>
    /// Switches the application theme; observers are told each theme that is set.
    /// </summary>
    public interface IThemeService : IObservable<EApplicationTheme>
    {
        void SetApplicationTheme(EApplicationTheme theme);
    }
}
