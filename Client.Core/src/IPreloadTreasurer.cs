/*
 * Adds to the treasurer contract one asynchronous operation over a set of treasure ids.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core;

public interface IPreloadTreasurer : ITreasurer
{
    Task Comb(IEnumerable<TreasureId> treasureIds);
}
