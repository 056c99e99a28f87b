using Client.Glossary;
using Engine.Scripting2.Runtime;
using NovaCura.Flow.Engine.Context;
using NovaCura.Flow.Engine.Runtime.Data;
using NovaCura.Framework.Util;

namespace Client.Core;

/// <summary>
/// Resolves no preload resource: every lookup yields None.
/// </summary>
public class NullPreloadResourceResolver : IPreloadResourceResolver
{
    public ValueTask<IMaybe<Value>> ResolvePreloadResource(PreloadResourceId resourceId, ITreasurer treasurer) =>
        ValueTask.FromResult<IMaybe<Value>>(new None<Value>());
}
