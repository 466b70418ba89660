/*
 * Code-behind for the connector diagram user control; its constructor only loads the content
 * defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Controls
{
    /// <summary>
    /// Interaction logic for ConnectorDiagramControl.xaml
    /// </summary>
    public partial class ConnectorDiagramControl : UserControl
    {
        public ConnectorDiagramControl()
        {
            InitializeComponent();
        }
    }
}
