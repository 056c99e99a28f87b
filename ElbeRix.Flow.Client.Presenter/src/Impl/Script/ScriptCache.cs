using Client.Core;
using Client.Core.Script;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Script;

/// <summary>
/// The start scripts last edited, per app, in the client state (its component scripts).
/// </summary>
public class ScriptCache(IClientStateReader clientStateReader, IClientStateContainer clientStateContainer) : IScriptCache
{
    public Task StoreScript(AppId id, string script) => clientStateContainer.SetComponentScript(id, script);

    public IMaybe<string> GetScript(AppId id) =>
        clientStateReader.GetState().ComponentScripts.TryGetValue(id, out var script) ? script.ToSome() : Actually.No<string>();
}
