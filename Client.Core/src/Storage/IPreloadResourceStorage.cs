/*
 * Persists a preload value through a treasurer and reads it back as a maybe. It also builds a
 * preload treasurer backed by a treasure download service.
 */
using Client.Core.Network;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

public interface IPreloadResourceStorage
{
    ValueTask Write(Value value, ITreasurer treasurer);
    ValueTask<IMaybe<Value>> Read(ITreasurer treasurer);
    ValueTask<IPreloadTreasurer> CreatePreloadResourceTreasurer(ITreasureDownloadService treasureDownloadService);
}
