/*
 * Lets the user pick the UI culture from the list that CulturesManager supplies. A choice is
 * passed to the culture service and broadcast as a CultureChangedMessage. Picks from the list,
 * from the quick-select command (by culture name) and from culture-service notifications all go
 * through the SelectedCulture setter. The constructor writes the backing field directly, so
 * startup neither calls SetCulture nor sends a message.
 */
using CableAssembly.Models;
using CableAssembly.Messages;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core;
using Cybevel.Core.Globalization;
using Cybevel.Core.ViewModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CableAssembly.ViewModels
{
    internal class CulturesViewModel : ViewModelBase, Cybevel.Core.IObserver<CultureInfo>
    {
        private readonly ICultureService cultureService;
        private IReadOnlyList<CultureInfo> cultures;
        private CultureInfo selectedCulture;
        private RelayCommand<string> quickSelectCultureCommand;

        public CulturesViewModel(CulturesManager culturesManager, ICultureService cultureService)
        {
            this.cultureService = cultureService;
            Cultures = culturesManager.Cultures;
            // Matched by LCID rather than by reference, so the list entry equal to the current
            // culture is chosen. If nothing matches, the selection stays null.
            selectedCulture = Cultures.FirstOrDefault(culture => culture.LCID == cultureService.CurrentCulture.LCID);
            this.cultureService.WeakSubscribe(this);
        }

        public override string Name { get => "Cultures"; }

        public IReadOnlyList<CultureInfo> Cultures
        {
            get => cultures;
            private set => SetProperty(ref cultures, value);
        }

        public CultureInfo SelectedCulture
        {
            get => selectedCulture;
            set
            {
                // The reference check stops the setter from applying and broadcasting again when
                // the same list entry is set, such as when Update finds the entry that is already
                // selected.
                if (!ReferenceEquals(SelectedCulture, value))
                {
                    SetProperty(ref selectedCulture, value);
                    cultureService.SetCulture(SelectedCulture);
                    Messenger.Send(new CultureChangedMessage(SelectedCulture));
                }
            }
        }

        public RelayCommand<string> QuickSelectCultureCommand
        {
            get
            {
                if (quickSelectCultureCommand is null)
                {
                    // First throws if no culture in the list has the given name.
                    quickSelectCultureCommand = new RelayCommand<string>(cultureName => SelectedCulture = Cultures.First(culture => culture.Name == cultureName), cultureName => true);
                }
                return quickSelectCultureCommand;
            }
        }

        public void Update(CultureInfo value)
        {
            SelectedCulture = Cultures.FirstOrDefault(culture => culture.LCID == cultureService.CurrentCulture.LCID);
        }
    }
}
