using System.Diagnostics.CodeAnalysis;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// The step event a diagnostic session halted at: an error, a script step or a break point.
/// </summary>
public abstract record DiagnosticEvent
{
    public bool TryGetError([NotNullWhen(true)] out DiagnosticError? error)
    {
        error = (this as ErrorDiagnosticEvent)?.Error;
        return error != null;
    }

    public bool TryGetScript([NotNullWhen(true)] out string? stepName, [NotNullWhen(true)] out string? script)
    {
        var scriptEvent = this as ScriptDiagnosticEvent;
        stepName = scriptEvent?.StepName;
        script = scriptEvent?.Script;
        return scriptEvent != null;
    }

    /// <summary>
    /// At a break point, gives the step's name and kind; otherwise leaves both as they are.
    /// </summary>
    public bool TryGetBreakPointName(ref string? stepName, ref BreakPointType type)
    {
        if (this is not BreakPointDiagnosticEvent breakPoint)
        {
            return false;
        }

        stepName = breakPoint.StepName;
        type = breakPoint.Type;
        return true;
    }
}

/// <summary>
/// The step a run failed at and the failure's message.
/// </summary>
public readonly record struct DiagnosticError(string StepName, string ErrorMessage);

public record ErrorDiagnosticEvent(DiagnosticError Error) : DiagnosticEvent;

public record ScriptDiagnosticEvent(string StepName, string Script) : DiagnosticEvent;

public record BreakPointDiagnosticEvent(string StepName, BreakPointType Type) : DiagnosticEvent;

/// <summary>
/// The run came to its end; the view shows it as none of the others.
/// </summary>
public record EndDiagnosticEvent : DiagnosticEvent;
