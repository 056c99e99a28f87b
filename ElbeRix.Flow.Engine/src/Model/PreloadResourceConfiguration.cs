using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Data the component <see cref="ComponentId"/> loads ahead of a run; the run reads it as the variable
/// <see cref="VariableName"/>.
/// </summary>
public sealed record PreloadResourceConfiguration(
    string Name,
    string VariableName,
    AppId ComponentId,
    bool AllowExpired,
    PreloadExpirationType PreloadExpirationType,
    TimeSpan ExpirationTime);
