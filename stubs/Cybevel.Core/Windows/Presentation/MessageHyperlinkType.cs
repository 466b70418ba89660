// Stand-in for Cybevel.Core.Presentation.MessageHyperlinkType of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// What a <see cref="MessageHyperlink"/> opens.
    /// </summary>
    public enum MessageHyperlinkType
    {
        /// <summary>
        /// A web address, opened in the default browser.
        /// </summary>
        External = 2,
    }
}
