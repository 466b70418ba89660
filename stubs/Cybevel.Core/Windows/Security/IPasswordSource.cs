// Stand-in for Cybevel.Core.Security.IPasswordSource of the maker's core library.
using System.Security;

namespace Cybevel.Core.Security
{
    /// <summary>
    /// Hands out a typed password (a page's password box) chosen by tag.
    /// </summary>
    public interface IPasswordSource
    {
        SecureString GetPassword(string tag);

        void ClearPassword(string tag);
    }
}
