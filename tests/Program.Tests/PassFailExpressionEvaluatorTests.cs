/*
 * Checks PassFailExpressionEvaluator. Readings named in braces, plus a {length} value passed as a
 * string, are substituted into the expression, and its result sets Passed. A reading that was
 * never measured, or a length that is not a number, is refused.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.TestPlans.Results;
using Cybevel.TestPlanAutomation.TestPlans.Results.Expressions;
using Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured;

namespace Program.Tests;

/// <summary>
/// Advanced specifications: the readings named in braces are put into the expression, which is then evaluated.
/// </summary>
public class PassFailExpressionEvaluatorTests
{
    /// <summary>
    /// Fiber 1a has IL 0.3 at 1310 and 0.4 at 1550; every expression below uses these two readings.
    /// </summary>
    private static readonly IReadingResult[] Readings =
    [
        new RealTimeReadingResult("1a", EMeasurementType.IL, 1310, ReadingValue.FromDouble(0.3)),
        new RealTimeReadingResult("1a", EMeasurementType.IL, 1550, ReadingValue.FromDouble(0.4)),
    ];

    /// <summary>
    /// With length "3": 0.3 + 0.4 = 0.7 fails &lt;=0.5; (0.09 + 0.16)^0.5 = 0.5 passes &lt;=0.5;
    /// and 0.3 * 3 = 0.9 passes &lt;1.
    /// </summary>
    [Theory]
    [InlineData("{1a:1310:il}+{1a:1550:il}<=0.5", false)]
    [InlineData("({1a:1310:il}^2+{1a:1550:il}^2)^0.5<=0.5", true)]
    [InlineData("{1a:1310:il}*{length}<1", true)]
    public async Task ReadingsAreSubstitutedAndTheExpressionDecidesPassOrFail(string expression, bool passed)
    {
        PassFailExpressionResult result = await new PassFailExpressionEvaluator().EvaluateAsync(Readings, new PassFailExpression(expression), "3");

        Assert.Equal(passed, result.Passed);
    }

    [Fact]
    public async Task SimpleComparisonIsDecidedWithoutTheParser()
    {
        // There are no braces and no length argument, and since 1.5 is not at most 1.2 the result
        // fails.
        PassFailExpressionResult result = await new PassFailExpressionEvaluator().EvaluateAsync(Readings, new PassFailExpression("1.5<=1.2"));

        Assert.False(result.Passed);
    }

    [Fact]
    public async Task ReadingThatIsNotMeasuredOrLengthThatIsNotANumberIsRefused()
    {
        PassFailExpressionEvaluator evaluator = new PassFailExpressionEvaluator();

        // Fiber 2a has no reading, which gives InvalidOperationException; "three" as the length
        // gives ArgumentException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => evaluator.EvaluateAsync(Readings, new PassFailExpression("{2a:1310:il}<=1")));
        await Assert.ThrowsAsync<ArgumentException>(() => evaluator.EvaluateAsync(Readings, new PassFailExpression("{length}<=1"), "three"));
    }
}
