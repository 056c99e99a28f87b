using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The path of a variable from the root of a run's variables; two paths with the same segments are equal.
/// </summary>
public record VariablePath(IReadOnlyList<string> Segments)
{
    public string Name => Segments.Count == 0 ? string.Empty : Segments[^1];

    public string GetPathAsString() => string.Join(".", Segments);

    public virtual bool Equals(VariablePath? other) => other is not null && Segments.SequenceEqual(other.Segments);

    public override int GetHashCode() => Segments.Aggregate(0, (hash, segment) => HashCode.Combine(hash, segment));
}

/// <summary>
/// A variable shown in the diagnostic panel.
/// </summary>
public abstract record DiagnosticVariable(VariablePath VariablePath, string Name, DiagnosticVariableType Type)
{
    public virtual bool HasChildren => false;
}

/// <summary>
/// A variable whose value is shown as one text.
/// </summary>
public record SimpleVariable(VariablePath VariablePath, string Name, DiagnosticVariableType Type, string Value)
    : DiagnosticVariable(VariablePath, Name, Type);

/// <summary>
/// A variable holding other variables: a record's fields.
/// </summary>
public record ComplexVariable(VariablePath VariablePath, string Name, DiagnosticVariableType Type, IReadOnlyList<DiagnosticVariable> Children)
    : DiagnosticVariable(VariablePath, Name, Type)
{
    public override bool HasChildren => Children.Count > 0;

    /// <summary>
    /// Whether a variable below this one has a name containing the text (ignoring case).
    /// </summary>
    public bool ContainsChildWithName(string text) => Children.Any(child =>
        child.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || child is ComplexVariable complex && complex.ContainsChildWithName(text));

    /// <summary>
    /// Whether a simple variable below this one has a value containing the text (ignoring case).
    /// </summary>
    public bool ContainsValue(string text) => Children.Any(child =>
        child is SimpleVariable simple ? simple.Value.Contains(text, StringComparison.OrdinalIgnoreCase) : child is ComplexVariable complex && complex.ContainsValue(text));
}

/// <summary>
/// A variable holding a sequence's items, shown with their number.
/// </summary>
public record CollectionComplexVariable(VariablePath VariablePath, string Name, IReadOnlyList<DiagnosticVariable> Children)
    : ComplexVariable(VariablePath, Name, DiagnosticVariableType.Sequence, Children)
{
    public int NbrOfChildren => Children.Count;
}

/// <summary>
/// A pinned variable that the current step does not have, named after its path.
/// </summary>
public record PinnedNonExistingVariable(VariablePath VariablePath, string Name)
    : DiagnosticVariable(VariablePath, Name, DiagnosticVariableType.Null);

/// <summary>
/// One entry of a diagnostic run's log: when, what kind, from where, its outcome, and the sections its
/// expanded row shows.
/// </summary>
public record DiagnosticLog(DateTimeOffset Time, DiagnosticLogType Type, string Source, DiagnosticResult ResultType, string Result,
    IReadOnlyList<DiagnosticLogSection> Sections);

/// <summary>
/// A part of a log entry's details, under its heading.
/// </summary>
public record DiagnosticLogSection(string Header, string Content);

/// <summary>
/// What a diagnostic session asks to start: an app at a version, in its package, with the versions of
/// the components it uses.
/// </summary>
public record DiagnosticStartInfo(AppId AppId, AppVersion AppVersion, ApplicationPackageId PackageId,
    Dictionary<AppId, AppVersion> ComponentVersion);
