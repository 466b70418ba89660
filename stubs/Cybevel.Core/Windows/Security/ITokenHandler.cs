// Stand-in for Cybevel.Core.Security.ITokenHandler of the maker's core library.
namespace Cybevel.Core.Security
{
    /// <summary>
    /// Receives the XNS login token after a user has been authenticated.
    /// </summary>
    public interface ITokenHandler
    {
        void HandleToken(string token);
    }
}
