using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The path of a variable from the root of a run's variables.
/// </summary>
public record VariablePath(IReadOnlyList<string> Segments);

/// <summary>
/// A variable shown in the diagnostic panel.
/// </summary>
public abstract record DiagnosticVariable(VariablePath Path, string Name);

/// <summary>
/// A variable whose value is shown as one text.
/// </summary>
public record SimpleVariable(VariablePath Path, string Name, string Value) : DiagnosticVariable(Path, Name);

/// <summary>
/// A variable holding other variables.
/// </summary>
public record CompositeVariable(VariablePath Path, string Name, IReadOnlyList<DiagnosticVariable> Children) : DiagnosticVariable(Path, Name);

public record DiagnosticLog(DateTimeOffset Time, string Text);

/// <summary>
/// What a diagnostic session asks to start: an app with a script.
/// </summary>
public record DiagnosticStartInfo(AppId AppId, string Script);
