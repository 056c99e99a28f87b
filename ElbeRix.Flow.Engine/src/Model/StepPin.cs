namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A user step's pin: once the execution has passed the step, the client keeps the pass at hand beside
/// the steps after it, behind a button of this <see cref="Icon"/> and <see cref="Color"/> (<c>#RRGGBB</c>).
/// </summary>
public sealed record StepPin(string Icon, string Color);
