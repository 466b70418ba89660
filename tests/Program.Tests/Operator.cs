using Cybevel.TestPlanAutomation.Runners;
using Cybevel.TestPlanAutomation.TestPlans.Status;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace Program.Tests;

/// <summary>
/// Plays the operator of a test block run: it receives every status the runner reports, keeps them, and answers
/// each status that waits for the operator with the action its policy picks (by default Start, Continue or End, in
/// that order; Abort on an error). Statuses that only tell what is being tested are not answered.
/// </summary>
public sealed class Operator(ITestBlockRunnerActions runner, Func<ITestBlockStatus, ITestBlockAction?>? policy = null) : IProgress<ITestBlockStatus>
{
    /// <summary>
    /// A policy's answer that leaves the status unanswered.
    /// </summary>
    public static readonly ITestBlockAction NoAnswer = new TestBlockAction(ETestBlockAction.Abort);

    public List<ITestBlockStatus> Statuses { get; } = [];

    public void Report(ITestBlockStatus value)
    {
        Statuses.Add(value);
        ITestBlockAction? action = policy?.Invoke(value) ?? Default(value);
        if (action != null && action != NoAnswer)
        {
            runner.ExecuteAction(action);
        }
    }

    private static readonly EStatus[] Waiting =
    [
        EStatus.WaitingForStart, EStatus.DUTResultsAlreadyExist, EStatus.ConfigureReference, EStatus.Paused, EStatus.RealTime,
        EStatus.CableFailed, EStatus.PolarityFailed, EStatus.SavePartialResults, EStatus.Finished, EStatus.Error,
    ];

    public static ITestBlockAction? Default(ITestBlockStatus status)
    {
        if (!Waiting.Contains(status.Status))
        {
            return null;
        }

        if (status.Status == EStatus.Error && status.AvailableActions.Contains(ETestBlockAction.Abort))
        {
            return new TestBlockAction(ETestBlockAction.Abort);
        }

        ETestBlockAction[] answers = [ETestBlockAction.Start, ETestBlockAction.Continue, ETestBlockAction.End];
        return answers.Where(status.AvailableActions.Contains).Select(action => new TestBlockAction(action)).FirstOrDefault();
    }
}

/// <summary>
/// Keeps every value reported to it, synchronously.
/// </summary>
public sealed class Collector<T> : IProgress<T>
{
    public List<T> Values { get; } = [];

    public void Report(T value) => Values.Add(value);
}
