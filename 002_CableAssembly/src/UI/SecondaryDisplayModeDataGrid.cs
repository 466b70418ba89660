/*
 * A DataGrid with two bindable bool dependency properties, whose CLR wrappers only read and write
 * the registered values; nothing in this class acts on them.
 */
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.UI
{
    public class SecondaryDisplayModeDataGrid : DataGrid
    {
        /// <summary>
        /// Defaults to true when nothing sets or binds it.
        /// </summary>
        public static readonly DependencyProperty SecondaryDisplayModeEnabledProperty = DependencyProperty.Register(
            nameof(SecondaryDisplayModeEnabled),
            typeof(bool),
            typeof(SecondaryDisplayModeDataGrid),
            new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, so a grid that doesn't set it leaves the secondary mode off.
        /// </summary>
        public static readonly DependencyProperty UseSecondaryDisplayModeProperty = DependencyProperty.Register(
            nameof(UseSecondaryDisplayMode),
            typeof(bool),
            typeof(SecondaryDisplayModeDataGrid),
            new PropertyMetadata(false));

        public bool SecondaryDisplayModeEnabled
        {
            get => (bool)GetValue(SecondaryDisplayModeEnabledProperty);
            set => SetValue(SecondaryDisplayModeEnabledProperty, value);
        }

        public bool UseSecondaryDisplayMode
        {
            get => (bool)GetValue(UseSecondaryDisplayModeProperty);
            set => SetValue(UseSecondaryDisplayModeProperty, value);
        }
    }
}
