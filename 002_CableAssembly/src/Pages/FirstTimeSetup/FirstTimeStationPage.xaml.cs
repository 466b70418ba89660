using Cybevel.Core.Presentation;

namespace CableAssembly.Pages.FirstTimeSetup
{
    /// <summary>
    /// First time setup application selection page.
    /// </summary>
    public partial class FirstTimeStationPage : WindowedControl
    {
        #region Constructor

        /// <summary>
        /// Station selection page for first-time setup. It only loads its XAML.
        /// </summary>
        public FirstTimeStationPage()
        {
            InitializeComponent();

        }

        #endregion

    }
}
