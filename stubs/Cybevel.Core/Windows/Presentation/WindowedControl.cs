// Stand-in for Cybevel.Core.Presentation.WindowedControl of the maker's core library.
using System.Windows;
using System.Windows.Controls;

namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// Base control of the pages that presenter regions show.
    /// </summary>
    public class WindowedControl : UserControl
    {
        /// <summary>
        /// The window the control is shown in, or null while it is not in one.
        /// </summary>
        public Window ParentWindow => Window.GetWindow(this);
    }
}
