/*
 * Holds four tracing test-block runners and hands out the one that matches a block's type.
 * Whenever a server change, database change or database clear message arrives, the factory
 * rebuilds all four from the latest server and legacy database the store has seen. Either of these
 * may still be null when the other arrives, and the null is passed to the factory as it is.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.Database;
using CableAssembly.Models.Servers;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.TestPlanAutomation.Factories;
using Cybevel.TestPlanAutomation.Legacy;
using Cybevel.TestPlanAutomation.Runners;
using Cybevel.TestPlanAutomation.Runners.Trace;
using Cybevel.TestPlanAutomation.Servers;
using Cybevel.TestPlanAutomation.TestPlans;
using System;

namespace CableAssembly.Models.Testing {
    internal class RunnerStore {

        private readonly IMessenger messenger;

        private readonly TestBlockRunnerFactory testBlockRunnerFactory;

        /// <summary>
        /// The last database received; a database-cleared message sets it back to null.
        /// </summary>
        private MS12001Database? legacyDatabase;

        /// <summary>
        /// The last server received; it is kept across database changes so rebuilt runners still
        /// use it.
        /// </summary>
        private IXNS? server;

        private PTMTestBlockRunnerWithTracingSupport? ptmTestBlockRunner;

        private RLMTestBlockRunnerWithTracingSupport? rlmTestBlockRunner;

        private RLMAndPTMTestBlockRunnerWithTracingSupport? measurementAndPolarityTestBlockRunner;

        private RDSPTestBlockRunnerWithTracingSupport? rdspTestBlockRunner;

        public RunnerStore(TestBlockRunnerFactory testBlockRunnerFactory, IMessenger messenger) {

            this.testBlockRunnerFactory = testBlockRunnerFactory;
            this.messenger = messenger;

            messenger.Register<ServerChangedMessage>(this, (recipient, message) =>
                ((RunnerStore)recipient).HandleServerChangedMessage(message));

            messenger.Register<DatabaseChangedMessage>(this, (recipient, message) =>
                ((RunnerStore)recipient).HandleDatabaseChangedMessage(message));

            messenger.Register<DatabaseClearedMessage>(this, (recipient, message) =>
                ((RunnerStore)recipient).HandleDatabaseClearedMessage(message));
        }

        /// <summary>
        /// A PolarityAndILRL block counts as both polarity and measurement. The runner fields stay unset
        /// until a server or database message has arrived. Any other block type throws
        /// NotSupportedException.
        /// </summary>
        public ITestBlockRunnerActions GetRunner(TestBlock testBlock) {

            bool isPolarity = testBlock.Type == ETestBlockType.Polarity || testBlock.Type == ETestBlockType.PolarityAndILRL;
            bool isMeasurement = testBlock.Type == ETestBlockType.ILRL || testBlock.Type == ETestBlockType.PolarityAndILRL;

            if (isPolarity && isMeasurement) {
                // The block's TestPlanPolarityWithILRL flag picks between the two combined
                // runners: true returns the RDSP runner, false the RLM-and-PTM runner.
                return  testBlock.TestPlanPolarityWithILRL ? rdspTestBlockRunner! : measurementAndPolarityTestBlockRunner!;
            } else if (isMeasurement) {
                // ILRL-only blocks get the RLM runner; Polarity-only blocks get the PTM runner
                // below.
                return rlmTestBlockRunner!;
            } else if (isPolarity) {
                return ptmTestBlockRunner!;
            } else {
                throw new NotSupportedException("Unsupported test block type.");
            }
        }

        /// <summary>
        /// Replaces every runner, so a caller that took a runner earlier keeps the old instance
        /// built for the previous server.
        /// </summary>
        private void HandleServerChangedMessage(ServerChangedMessage message) {
            server = message.NewServer;
            ptmTestBlockRunner = testBlockRunnerFactory.CreatePTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rlmTestBlockRunner = testBlockRunnerFactory.CreateRLMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            measurementAndPolarityTestBlockRunner = testBlockRunnerFactory.CreateRLMAndPTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rdspTestBlockRunner = testBlockRunnerFactory.CreateRDSPTestBlockRunnerWithTracingSupport(server, legacyDatabase);
        }

        /// <summary>
        /// Rebuilds all four runners so that none keeps the previous database; the stored server is
        /// reused.
        /// </summary>
        private void HandleDatabaseChangedMessage(DatabaseChangedMessage message) {
            legacyDatabase = message.NewDatabase;
            ptmTestBlockRunner = testBlockRunnerFactory.CreatePTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rlmTestBlockRunner = testBlockRunnerFactory.CreateRLMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            measurementAndPolarityTestBlockRunner = testBlockRunnerFactory.CreateRLMAndPTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rdspTestBlockRunner = testBlockRunnerFactory.CreateRDSPTestBlockRunnerWithTracingSupport(server, legacyDatabase);
        }

        /// <summary>
        /// Rebuilds all four runners with no database and the stored server, the same inputs as
        /// before any database arrived.
        /// </summary>
        private void HandleDatabaseClearedMessage(DatabaseClearedMessage message) {
            legacyDatabase = null;
            ptmTestBlockRunner = testBlockRunnerFactory.CreatePTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rlmTestBlockRunner = testBlockRunnerFactory.CreateRLMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            measurementAndPolarityTestBlockRunner = testBlockRunnerFactory.CreateRLMAndPTMTestBlockRunnerWithTracingSupport(server, legacyDatabase);
            rdspTestBlockRunner = testBlockRunnerFactory.CreateRDSPTestBlockRunnerWithTracingSupport(server, legacyDatabase);
        }
    }
}
