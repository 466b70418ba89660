// Stand-in for Cybevel.Core.Utility.ISaveService of the maker's core library.
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Saves settings objects under a tag, per scope.
    /// </summary>
    public interface ISaveService
    {
        bool Exists(string tag, EScope scope);

        /// <exception cref="System.IO.IOException">The saved settings cannot be read.</exception>
        /// <exception cref="System.Text.Json.JsonException">The saved settings are not a <typeparamref name="T"/>.</exception>
        T Load<T>(string tag, EScope scope);

        /// <summary>
        /// Saves <paramref name="value"/>; the returned task is complete once it is written.
        /// </summary>
        Task Save<T>(T value, string tag, EScope scope);
    }
}
