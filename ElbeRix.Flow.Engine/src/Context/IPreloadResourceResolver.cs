/*
 * Resolves a preload resource by id into a value, using the given treasurer; the result may be
 * none.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Context;

public interface IPreloadResourceResolver
{
    ValueTask<IMaybe<Value>> ResolvePreloadResource(PreloadResourceId resourceId, ITreasurer treasurer);
}
