namespace ElbeRix.Framework;

/// <summary>
/// The type with a single value, for a result side that carries nothing.
/// </summary>
public readonly record struct Unit;
