// Stand-in for Cybevel.Core.Utility.BarcodeService of the maker's core library.
using System.Text;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Messages;

namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Collects characters that follow each other within 50 ms into a code. The code ends with Return, Tab or a
    /// 50 ms pause; a code of at least four characters is sent as a <see cref="BarcodeScannedMessage"/>. A slower
    /// character starts a new code, so normal typing is never taken for a scan. Create it on the UI thread.
    /// </summary>
    public class BarcodeService : IBarcodeService
    {
        private const int MinimumLength = 4;
        private static readonly TimeSpan MaximumGap = TimeSpan.FromMilliseconds(50);

        private readonly IMessenger messenger;
        private readonly StringBuilder code = new StringBuilder();
        private readonly DispatcherTimer pauseTimer;
        private DateTime lastInput = DateTime.MinValue;

        public BarcodeService(IMessenger messenger)
        {
            this.messenger = messenger;
            pauseTimer = new DispatcherTimer { Interval = MaximumGap };
            pauseTimer.Tick += (sender, e) => FinishCode();
        }

        public bool ScanningBarcode => code.Length > 1;

        public void Input(char c)
        {
            DateTime now = DateTime.UtcNow;
            if (now - lastInput > MaximumGap)
            {
                code.Clear();
            }

            lastInput = now;
            if (c == '\r' || c == '\n' || c == '\t')
            {
                FinishCode();
                return;
            }

            code.Append(c);
            pauseTimer.Stop();
            pauseTimer.Start();
        }

        private void FinishCode()
        {
            pauseTimer.Stop();
            if (code.Length >= MinimumLength)
            {
                messenger.Send(new BarcodeScannedMessage(code.ToString()));
            }

            code.Clear();
        }
    }
}
