/*
 * Startup page whose code-behind only loads its XAML layout through InitializeComponent; it has no
 * fields, state or handlers of its own.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using CableAssembly.Models;
using CableAssembly.UI;

using Cybevel.Core.Presentation;

namespace CableAssembly.Pages
{
    /// <summary>
    /// Interaction logic for StartupPage.xaml
    /// </summary>
    public partial class StartupPage : WindowedControl
    {

        #region Constructor

        public StartupPage()
        {
            InitializeComponent();
        }

        #endregion

    }
}
