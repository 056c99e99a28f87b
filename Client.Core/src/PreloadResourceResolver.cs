/*
 * Resolves a preload resource id to its stored value by getting that resource's storage from the
 * provider and reading it through the given treasurer.
 */
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class PreloadResourceResolver : IPreloadResourceResolver
{
    private readonly IPreloadStorageProvider _provider;

    public PreloadResourceResolver(IPreloadStorageProvider provider)
    {
        _provider = provider;
    }

    public ValueTask<IMaybe<Value>> ResolvePreloadResource(PreloadResourceId resourceId, ITreasurer treasurer)
    {
        return _provider.GetPreloadResourceStorage(resourceId).Read(treasurer);
    }
}
