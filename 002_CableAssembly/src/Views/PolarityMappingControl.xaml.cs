/*
 * User control that exposes MappingSource as a dependency property of type object, so XAML can
 * bind any mapping data to it. The property is a plain wrapper over GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.Views
{
    /// <summary>
    /// Interaction logic for PolarityMappingControl.xaml
    /// </summary>
    public partial class PolarityMappingControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty MappingSourceProperty =
            DependencyProperty.Register(
                nameof(MappingSource),
                typeof(object),
                typeof(PolarityMappingControl));

        public PolarityMappingControl()
        {
            this.InitializeComponent();
        }

        public object MappingSource
        {
            get => this.GetValue(MappingSourceProperty);
            set => SetValue(MappingSourceProperty, value);
        }
    }
}
