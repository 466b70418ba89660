/*
 * Binds one custom field definition to its editable value and keeps a validation error on Value
 * while the field is mandatory and empty. Setting Value writes to the shared CustomFieldValue,
 * validates again, notifies, and broadcasts a CustomFieldValueChangedMessage. Validation is on
 * from construction and is switched by HandleMeasurementModeChangedMessage. It also runs again
 * whenever the view model is navigated to.
 */
using CableAssembly.Messages;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CableAssembly.ViewModels
{
    internal class CustomFieldViewModel : ViewModelBase
    {
        private readonly CustomField customField;
        private readonly CustomFieldValue customFieldValue;
        private bool validationRequired;

        public CustomFieldViewModel(CustomField customField, CustomFieldValue customFieldValue)
        {
            this.customField = customField;
            this.customFieldValue = customFieldValue;
            // The pair must share a name, so a value built for another field is rejected here.
            if (customField.Name != customFieldValue.Name)
            {
                throw new ArgumentException("Custom field and custom field value has mismatched names.");
            }
            // Validation starts switched on, so a new mandatory field with an empty value reports
            // its error at once.
            validationRequired = true;
            ValidateValue();
        }

        public override string Name
        {
            get => customField.Name;
        }
        public bool IsMandatory
        {
            get => customField.IsMandatory;
        }
        public bool AutoIncrement
        {
            get => customField.AutoIncrement;
        }
        public bool AutoClear
        {
            get => customField.AutoClear;
        }
        public string Value
        {
            get => customFieldValue.Value;
            set
            {
                customFieldValue.Value = value;
                ValidateValue();
                // Validation runs before the notification, so bound views see an error state that
                // matches the new value.
                NotifyPropertyChanged(nameof(Value));
                Messenger.Send(new CustomFieldValueChangedMessage());
            }
        }
        public CustomFieldValue CustomFieldValue
        {
            get => customFieldValue;
        }

        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            ValidateValue();
        }

        private void ValidateValue()
        {
            const string error_key = nameof(Value);
            // Errors are cleared first, so switching validation off or filling the field removes
            // an earlier message.
            ClearErrors(error_key);

            if (!validationRequired)
            {
                return;
            }

            if (IsMandatory)
            {
                // Only null or empty fails; whitespace such as " " passes.
                if (Value is null || Value == string.Empty)
                {
                    AddError(error_key, $"{Name} cannot be empty.");
                }
            }
        }

        public void HandleMeasurementModeChangedMessage(MeasurementModeChangedMessage message)
        {
            // Validation stays on only in Measurement mode; every other mode clears the error.
            validationRequired = message.NewMeasurementMode == EMeasurementMode.Measurement;
            ValidateValue();
        }
    }
}
