// Stand-in for Cybevel.Core.WPF.Controls.ContentControlEx of the maker's core library.
using System.Windows.Controls;

namespace Cybevel.Core.WPF.Controls
{
    /// <summary>
    /// The content host of a presenter region: shows the view put into <see cref="ContentControl.Content"/>.
    /// </summary>
    public class ContentControlEx : ContentControl
    {
    }
}
