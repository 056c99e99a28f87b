/*
 * The reading side of a treasurer: opens a treasure's stream, or tells whether it is kept.
 */
namespace ElbeRix.Flow.Engine.Runtime.Data;

public interface IReadonlyTreasurer
{
    Task<Stream> OpenTreasure(Treasure treasure);
    ValueTask<bool> ContainsTreasure(Treasure treasure);
}
