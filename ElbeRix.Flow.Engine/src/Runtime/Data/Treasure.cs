using Client.Glossary;

namespace ElbeRix.Flow.Engine.Runtime.Data;

/// <summary>
/// A binary file of an execution, kept by a treasurer under its id.
/// </summary>
public sealed record Treasure(TreasureId Identity)
{
    public static implicit operator Treasure(TreasureId identity) => new(identity);
}
