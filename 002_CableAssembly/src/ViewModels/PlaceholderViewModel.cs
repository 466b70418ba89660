/*
 * A view model with no state or behavior of its own beyond its fixed name.
 */
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels;
internal class PlaceholderViewModel : ViewModelBase
{
    public override string Name => "Placeholder";
}
