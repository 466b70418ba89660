/*
 * Wraps one ETestBlockAction value for display and turns it into text through the injected
 * TestBlockActionToStringConverter.
 */
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.Converters;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.ViewModels
{
    internal class TestBlockActionViewModel : ViewModelBase
    {
        public TestBlockActionViewModel(ETestBlockAction testBlockAction, TestBlockActionToStringConverter testBlockActionToStringConverter)
        {
            // Text has no backing field and is recomputed through this converter on every read, so
            // the converter must be set before Text is read.
            this.testBlockActionToStringConverter=testBlockActionToStringConverter;
            TestBlockAction = testBlockAction;
        }

        /// <summary>
        /// underlying test block action
        /// </summary>
        public ETestBlockAction TestBlockAction
        {
            get { return testBlockAction; }
            private set { SetProperty(ref testBlockAction, value); }
        }

        /// <summary>
        /// text representation of enum
        /// </summary>
        public string Text { get { return testBlockActionToStringConverter.Convert(TestBlockAction); } }

        /// <summary>
        /// Name of view model.
        /// </summary>
        public override string Name
        {
            get { return "Application Theme"; }
        }

        private readonly TestBlockActionToStringConverter testBlockActionToStringConverter;
        private ETestBlockAction testBlockAction;

    }
}
