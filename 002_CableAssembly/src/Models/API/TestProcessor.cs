/*
 * Checks an external test request against the server and a station in a fixed order: load the plan
 * by UUID, find the block matching the first requested block UUID, validate the plan, then ask
 * whether the station hardware can run that block. The first check that fails decides the
 * EValidationResult. Only the hardware failure and the valid case carry the plan and block back to
 * the caller; every other result has both null.
 */
using CableAssembly.Models.Servers;
using CableAssembly.Models.Testing;
using System;
using System.Linq;
using System.Threading.Tasks;
using Cybevel.TestPlanAutomation.Exceptions;
using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Models.API
{
    /// <summary>
    /// Authorizes and starts external tests.
    /// </summary>
    internal class TestProcessor
    {
        private readonly Server server;
        private readonly ITest internalTest;
        private readonly TestPlanResolver testPlanResolver;
        private readonly IHardwareResolver hardwareResolver;

        public TestProcessor(Server server, ITest test, TestPlanResolver testPlanResolver, IHardwareResolver hardwareResolver)
        {
            this.server = server;
            this.internalTest = test;
            this.testPlanResolver = testPlanResolver;
            this.hardwareResolver = hardwareResolver;
        }

        /// <summary>
        /// Validates an external test.
        /// </summary>
        /// <param name="test">External test to validate.</param>
        /// <param name="testStation">The test station to validate against.</param>
        /// <returns>Validation results.</returns>
        public async Task<ExternalTestValidationResult> ValidateExternalTestAsync(ExternalTest test, TestStation testStation)
        {
            TestPlan testPlan;
            try
            {
                // Only the two library exceptions are turned into results; any other failure,
                // including a null TestPlan record on the request, propagates to the caller.
                testPlan = await server.GetTestPlanAsync(test.TestPlan.UUID);
            }
            catch (TestPlanNotFoundException)
            {
                return new ExternalTestValidationResult(EValidationResult.CouldNotFindTestPlan, null, null);
            }
            catch (InvalidTestPlanException)
            {
                return new ExternalTestValidationResult(EValidationResult.InvalidTestPlan, null, null);
            }

            TestBlock testBlock;
            try
            {
                // Only the first requested block UUID is used: for requested blocks [B, C], only B
                // is sought. A match on a child of a composite returns the composite itself, not
                // the child.
                testBlock = testPlan.TestBlocks.FirstOrDefault(testPlanTestBlock =>
                {
                    // If the test plan test block is not composite, just check equality.
                    if (!(testPlanTestBlock is CompositeTestBlock compositeTestBlock))
                    {
                        return testPlanTestBlock.UUID == test.TestBlocks.First().UUID;
                    }

                    // For composite test blocks, check if any of the child test blocks equality.
                    return compositeTestBlock.TestBlocks.Any(subTestBlock =>
                    {
                        return subTestBlock.UUID == test.TestBlocks.First().UUID;
                    });
                });
            }
            catch (Exception)
            {
                // First() throws when the requested TestBlocks list is empty or null, and this
                // catch turns that into CouldNotFindTestBlock. It is evaluated only when the plan
                // has at least one block; otherwise FirstOrDefault returns null and the check
                // below gives the same result.
                return new ExternalTestValidationResult(EValidationResult.CouldNotFindTestBlock, null, null);
            }

            if (testBlock is null)
            {
                return new ExternalTestValidationResult(EValidationResult.CouldNotFindTestBlock, null, null);
            }

            // Plan validation runs after the block lookup, so a plan that is both invalid and
            // missing the block reports CouldNotFindTestBlock.
            if (!testPlanResolver.ValidateTestPlan(testPlan))
            {
                return new ExternalTestValidationResult(EValidationResult.InvalidTestPlan, null, null);
            }

            if (!hardwareResolver.CanStationRunTestBlock(testStation, testBlock))
            {
                return new ExternalTestValidationResult(EValidationResult.HardwareCannotRunTestBlock, testPlan, testBlock);
            }

            // At this point, we can build the test
            return new ExternalTestValidationResult(EValidationResult.TestIsValid, testPlan, testBlock);
        }
    }
}
