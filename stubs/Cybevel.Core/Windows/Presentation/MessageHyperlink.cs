// Stand-in for Cybevel.Core.Presentation.MessageHyperlink of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// A link in a message dialog: where <see cref="Text"/> occurs in the message it becomes the link,
    /// otherwise the link is added below the message.
    /// </summary>
    public class MessageHyperlink
    {
        public MessageHyperlink(string text, MessageHyperlinkType type, string target)
        {
            Text = text;
            Type = type;
            Target = target;
        }

        internal string Text { get; }

        internal MessageHyperlinkType Type { get; }

        internal string Target { get; }
    }
}
