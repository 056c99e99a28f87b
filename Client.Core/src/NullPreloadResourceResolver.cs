/*
 * A preload resource resolver that never finds anything: every request, whatever the id or
 * treasurer, completes synchronously with None.
 */
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class NullPreloadResourceResolver : IPreloadResourceResolver
{
    public ValueTask<IMaybe<Value>> ResolvePreloadResource(PreloadResourceId resourceId, ITreasurer treasurer) =>
        ValueTask.FromResult<IMaybe<Value>>(new None<Value>());
}
