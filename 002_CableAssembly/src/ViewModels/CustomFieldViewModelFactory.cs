/*
 * Builds custom field view models, each paired with a new CustomFieldValue named after its field.
 */
using System.Collections.Generic;
using System.Linq;
using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.ViewModels
{
    internal class CustomFieldViewModelFactory
    {
        public CustomFieldViewModel CreateCustomFieldViewModel(CustomField customField)
        {
            return new CustomFieldViewModel(customField, new CustomFieldValue(customField.Name));
        }

        public List<CustomFieldViewModel> CreateCustomFieldViewModels(IEnumerable<CustomField> customFields)
        {
            // ToList creates one view model per field right away, instead of on each enumeration.
            return customFields.Select(customField => CreateCustomFieldViewModel(customField)).ToList();
        }
    }
}
