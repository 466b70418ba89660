/*
 * Picks the WPF data template for a device view model by its runtime type. It returns one of four
 * template properties that are assigned from outside, typically in XAML.
 */
using CableAssembly.ViewModels.Devices;
using System.Windows;
using System.Windows.Controls;

namespace CableAssembly.UI
{
    class DeviceTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RLMTemplate { get; set; }
        public DataTemplate PTMTemplate { get; set; }
        public DataTemplate OSXTemplate { get; set; }
        public DataTemplate UnknownDeviceTemplate { get; set; }
        /// <summary>
        /// Types are tested in a fixed order, and an item matching none of them falls through to
        /// the base selector's result. A matching type whose template property was never assigned
        /// gets null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RLMViewModel)
            {
                return RLMTemplate;
            }
            else if (item is PTMViewModel)
            {
                return PTMTemplate;
            }
            else if (item is OSXViewModel)
            {
                return OSXTemplate;
            }
            else if (item is UnknownDeviceViewModel)
            {
                return UnknownDeviceTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
