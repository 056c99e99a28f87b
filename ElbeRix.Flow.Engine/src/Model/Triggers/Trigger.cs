namespace ElbeRix.Flow.Engine.Model.Triggers;

/// <summary>
/// Something outside the step (a scanner, a device) that delivers data into the input of <see cref="Variable"/>
/// while the user step is shown; the client's trigger factory knows the <see cref="Kind"/>.
/// </summary>
public sealed record Trigger(string Kind, string Variable);
