// Stand-in for the assembly attributes of the ModernWpfUI package (not served): its XAML namespace and theme dictionary.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.modernwpf.com/2019", "ModernWpf.Controls")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
