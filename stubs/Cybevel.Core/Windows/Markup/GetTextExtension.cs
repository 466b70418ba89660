// Stand-in for Cybevel.Core.Markup.GetTextExtension of the maker's core library.
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Markup;
using Cybevel.Core.Localization;
using NGettext;

namespace Cybevel.Core.Markup
{
    /// <summary>
    /// XAML text in the current language, <c>{markup:GetText 'Text'}</c>: a one-way binding to the translation,
    /// which follows the catalog provider when the language changes.
    /// </summary>
    public class GetTextExtension : MarkupExtension
    {
        private static ICatalogProvider? catalogProvider;
        private readonly string text;

        public GetTextExtension(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Sets the catalog provider every GetText translates through; call it before any XAML that uses it is loaded.
        /// </summary>
        public static void Configure(ICatalogProvider catalogProvider)
        {
            GetTextExtension.catalogProvider = catalogProvider;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding(nameof(Translation.Value))
            {
                Source = new Translation(text, catalogProvider!),
                Mode = BindingMode.OneWay,
            };
            return binding.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// The translation of one text; the catalog provider holds it weakly, so it lives as long as its binding.
        /// </summary>
        private sealed class Translation : INotifyPropertyChanged, IObserver<ICatalog>
        {
            private readonly string text;
            private ICatalog catalog;

            public Translation(string text, ICatalogProvider catalogProvider)
            {
                this.text = text;
                catalog = catalogProvider.CurrentCatalog;
                catalogProvider.WeakSubscribe(this);
            }

            public event PropertyChangedEventHandler? PropertyChanged;

            public string Value => catalog.GetString(text);

            public void Update(ICatalog value)
            {
                catalog = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
