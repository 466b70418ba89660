// Stand-in for the instruments of the maker's instrument library: base of the simulated instruments.
using System.Net;
using Cybevel.Hardware.Devices.General;

namespace Cybevel.Hardware.Devices.Simulation
{
    /// <summary>
    /// Base of the simulated instruments. Every command runs under one lock, so a simulated
    /// instrument can be used from several tasks. Commands whose effect the simulated readings
    /// do not depend on (timeout, interaction mode) are accepted and have no effect.
    /// </summary>
    public abstract class SimulatedDevice : CybevelDevice
    {
        /// <summary>
        /// SCPI error reply to a command the instrument does not know.
        /// </summary>
        protected const string UndefinedHeaderReply = "-113,\"Undefined header\"";

        /// <summary>
        /// How long the instrument takes to answer a command.
        /// </summary>
        private static readonly TimeSpan answerTime = TimeSpan.FromMilliseconds(1);

        private readonly Lock gate = new Lock();

        private List<QueryResponsePair> queryResponses = [];

        protected SimulatedDevice(string name, string serialNumber, string address, Version firmwareVersion)
            : base(name, serialNumber, address, firmwareVersion)
        {
        }

        /// <summary>
        /// Sets replies to exact command lines; they take precedence over what the instrument
        /// would answer itself.
        /// </summary>
        public void ConfigureQueryResponses(List<QueryResponsePair> queryResponses)
        {
            Update(() => this.queryResponses = queryResponses.ToList());
        }

        public override Task InitializeAsync() => Run(() => IsInitialized = true, CancellationToken.None);

        public override void SetTimeout(ETimeout timeout)
        {
        }

        public override Task SetInteractionModeAsync(EInteractionMode interactionMode, CancellationToken cancellationToken = default) => Run(() => { }, cancellationToken);

        public override Task<string> QueryAsync(string command, CancellationToken cancellationToken = default)
        {
            return Answer(() => queryResponses.FirstOrDefault(pair => pair.Query == command)?.Response ?? AnswerQuery(command), cancellationToken);
        }

        /// <summary>
        /// The address itself, which for a simulated instrument is the adapter's address.
        /// </summary>
        public override Task<IPAddress> GetIPAddressAsync(CancellationToken cancellationToken = default) => Answer(() => IPAddress.Parse(Address), cancellationToken);

        public override void Dispose() => Update(() => IsInitialized = false);

        /// <summary>
        /// Answers a command line that no configured reply matches; runs under the lock.
        /// </summary>
        protected virtual string AnswerQuery(string command) => UndefinedHeaderReply;

        /// <summary>
        /// Changes state under the lock.
        /// </summary>
        protected void Update(Action change)
        {
            lock (gate)
            {
                change();
            }
        }

        /// <summary>
        /// Reads state under the lock.
        /// </summary>
        protected T Read<T>(Func<T> read)
        {
            lock (gate)
            {
                return read();
            }
        }

        /// <summary>
        /// Runs a command under the lock after the instrument's answer time, as a task that is
        /// cancelled when the token is, and faults when the command throws. Like an answer over
        /// I/O it completes later, so a caller on a UI thread gives the thread back meanwhile.
        /// </summary>
        protected async Task<T> Answer<T>(Func<T> answer, CancellationToken cancellationToken)
        {
            await Task.Delay(answerTime, cancellationToken).ConfigureAwait(false);
            return Read(answer);
        }

        /// <inheritdoc cref="Answer{T}(Func{T}, CancellationToken)"/>
        protected Task Run(Action command, CancellationToken cancellationToken)
        {
            return Answer(() =>
            {
                command();
                return true;
            }, cancellationToken);
        }

        /// <summary>
        /// Rejects a command argument the instrument cannot act on.
        /// </summary>
        protected static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentOutOfRangeException(null, message);
            }
        }
    }
}
