namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// Why a run stopped at the step <see cref="StepName"/>: <see cref="DisplayText"/> for the user,
/// <see cref="TechnicalInfo"/> (possibly empty) for the designer.
/// </summary>
public abstract record WorkflowFailure(string StepName, string DisplayText, string TechnicalInfo = "");

/// <summary>
/// The workflow is built wrong, e.g. a script that does not parse or a step without a next one.
/// </summary>
public sealed record WorkflowDesignFailure(string StepName, string Description, string TechnicalInfo = "")
    : WorkflowFailure(StepName, Description, TechnicalInfo);

public sealed record WorkflowAssertionFailure(string StepName, string Message) : WorkflowFailure(StepName, Message);

/// <summary>
/// The connector task of a machine step failed with <see cref="Exception"/>.
/// </summary>
public sealed record WorkflowConnectorFailure(string StepName, Exception Exception)
    : WorkflowFailure(StepName, Exception.Message, Exception.ToString());
