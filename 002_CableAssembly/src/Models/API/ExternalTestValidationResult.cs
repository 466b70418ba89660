using Cybevel.TestPlanAutomation.TestPlans;

namespace CableAssembly.Models.API
{
    /// <summary>
    /// Results from validating an external test.
    /// </summary>
    internal class ExternalTestValidationResult
    {
        /// <summary>
        /// TestIsValid is derived here and is true only for EValidationResult.TestIsValid.
        /// TestProcessor passes a null plan and block for every failure except
        /// HardwareCannotRunTestBlock.
        /// </summary>
        public ExternalTestValidationResult(EValidationResult result, TestPlan testPlan, TestBlock testBlock)
        {
            ValidationResult = result;
            TestIsValid = ValidationResult == EValidationResult.TestIsValid;
            TestPlan = testPlan;
            TestBlock = testBlock;
        }

        /// <summary>
        /// Gets the result of the Machine Automation test validation.
        /// </summary>
        public EValidationResult ValidationResult { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the test is valid.
        /// </summary>
        public bool TestIsValid { get; private set; }

        /// <summary>
        /// Gets the test plan that was run.
        /// </summary>
        public TestPlan TestPlan { get; private set; }

        /// <summary>
        /// Gets the test block that was run.
        /// </summary>
        public TestBlock TestBlock { get; private set; }
    }
}
