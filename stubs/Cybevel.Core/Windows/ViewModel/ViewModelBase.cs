// Stand-in for Cybevel.Core.ViewModel.ViewModelBase of the maker's core library.
using System.Collections;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Cybevel.Core.ViewModel
{
    /// <summary>
    /// Base of the app's view models: observable properties and the messenger (default
    /// <c>WeakReferenceMessenger.Default</c>) from CommunityToolkit's <see cref="ObservableRecipient"/>, validation
    /// errors per property for WPF (<see cref="INotifyDataErrorInfo"/>) and navigation hooks that do nothing by default.
    /// </summary>
    public abstract class ViewModelBase : ObservableRecipient, IViewModel, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

        public abstract string Name { get; }

        public bool HasErrors => errors.Count > 0;

        public virtual Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public virtual Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The errors of <paramref name="propertyName"/>, or of every property when it is null or empty.
        /// </summary>
        public IEnumerable GetErrors(string? propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return errors.Values.SelectMany(propertyErrors => propertyErrors).ToList();
            }

            return errors.TryGetValue(propertyName, out List<string>? propertyErrors) ? propertyErrors.ToList() : new List<string>();
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void AddError(string propertyName, string error)
        {
            if (!errors.TryGetValue(propertyName, out List<string>? propertyErrors))
            {
                propertyErrors = new List<string>();
                errors.Add(propertyName, propertyErrors);
            }

            propertyErrors.Add(error);
            RaiseErrorsChanged(propertyName);
        }

        protected void ClearErrors(string propertyName)
        {
            if (errors.Remove(propertyName))
            {
                RaiseErrorsChanged(propertyName);
            }
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            OnPropertyChanged(nameof(HasErrors));
        }
    }
}
