/*
 * Wraps one polarity cable result for display. The index, cable name, pass flag and retry flag are
 * read straight from the result on each access. The only stored value is a localized retry label.
 * The constructor subscribes to the catalog provider through WeakSubscribe, then calls Update once
 * so the label exists before any catalog change arrives.
 */
using CableAssembly.Messages;
using Microsoft.Extensions.DependencyInjection;
using NGettext;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System.Windows;

namespace CableAssembly.ViewModels;
internal class PolarityCableResultViewModel : ViewModelBase, Cybevel.Core.IObserver<ICatalog>
{
    private readonly PolarityCableResult result;
    private string displayText;
    private readonly ICatalogProvider catalogProvider;

    public override string Name => "Polarity Cable Result";

    public PolarityCableResultViewModel(PolarityCableResult result, ICatalogProvider catalogProvider)
    {
        this.result = result;
        this.catalogProvider = catalogProvider;
        this.catalogProvider.WeakSubscribe(this);
        Update(catalogProvider.CurrentCatalog);
    }

    public int Index => result.PolarityCable.Index;
    public string CableName => result.PolarityCable.Name;
    public string DisplayText
    {
        get => displayText;
        private set => SetProperty(ref displayText, value);
    }
    public bool Passed => result.Passed;
    public bool CanRetry => result.CanRetry;

    public void Update(ICatalog catalog)
    {
        // The catalog translates the template first, then the cable name fills the {0} slot; a
        // cable named A gives "Retry Polarity A" when no translation applies.
        DisplayText = catalog.GetString("Retry Polarity {0}", CableName);
    }
}
