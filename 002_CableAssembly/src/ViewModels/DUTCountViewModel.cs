/*
 * Tracks a device-under-test counter that other code reads over the messenger. The counter starts
 * at 1 and is enabled only when the current test plan's wizard data asks to track DUT count. It
 * resets to 1 on each non-null test plan change and steps up on each NextDUTMessage while enabled.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.API;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels
{
    internal class DUTCountViewModel : ViewModelBase
    {
        private bool enabled;
        private int count;

        public int Count
        {
            get => count;
            private set => SetProperty(ref count, value);
        }
        public bool Enabled
        {
            get => enabled;
            private set => SetProperty(ref enabled, value);
        }

        public override string Name { get => "DUT Count"; }

        public DUTCountViewModel()
        {
            Count = 1;
            Enabled = false;

            Messenger.Register<DUTCountRequestMessage>(this, (r, m) => m.Reply((r as DUTCountViewModel).HandleDUTCountRequestMessage()));
            Messenger.Register<TestPlanChangedMessage>(this, (r, m) => (r as DUTCountViewModel).HandleTestPlanChangedMessage(m));
            Messenger.Register<NextDUTMessage>(this, (r, m) => (r as DUTCountViewModel).Increment());
        }

        private int HandleDUTCountRequestMessage()
        {
            if (!Enabled)
            {
                // -1 tells requesters that counting is off; Count itself keeps its value.
                return -1;
            }
            return Count;
        }

        private void HandleTestPlanChangedMessage(TestPlanChangedMessage message)
        {
            if (message.TestPlan is null)
            {
                // Clearing the plan turns counting off but leaves Count as it was.
                Enabled = false;
                return;
            }
            Enabled = message.TestPlan.WizardData.TrackDUTCount;
            Reset();
        }

        private void Increment()
        {
            // Ignored while disabled, so a NextDUTMessage that arrives before a tracking plan is
            // loaded does not move the count.
            if (Enabled)
                Count++;

        }

        public void Reset()
        {
            Count = 1;
        }
    }
}
