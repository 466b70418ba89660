// Stand-in for Cybevel.Core.Security.IPasswordService of the maker's core library.
namespace Cybevel.Core.Security
{
    /// <summary>
    /// The application's stored password (made by <see cref="FilePasswordServiceFactory"/>). The app only passes it on.
    /// </summary>
    public interface IPasswordService
    {
    }
}
