using System.Text.Json;
using Client.Core.Contract;
using Client.Glossary;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace Client.Core.Modules;

/// <summary>
/// A script module is a library item of its package (its id is the component app's id), delivered
/// as name and source; without a version, the version the client state holds of that component is
/// taken. A module the package lacks, or of a component the state does not hold, is None.
/// </summary>
public class ModuleSupplier(
    ILibraryItemDownloadService libraryItemDownloadService,
    Func<IMaybe<IClientStateReader>> getClientState,
    ICancellationStateQuerist cancellationStateQuerist) : IModuleSupplier
{
    public async ValueTask<IMaybe<FlowScriptModule>> GetModule(ModuleId moduleId, IMaybe<ModuleVersion> version, ApplicationPackageId packageId)
    {
        var appId = new AppId(moduleId.Value);
        var chosen = version.TryGetValue(out var given)
            ? new LibraryItemVersion(given.Value).ToSome()
            : getClientState().Bind(state => state.GetState().FindApp(appId)).Select(found => new LibraryItemVersion(found.app.VersionId.Value));
        if (!chosen.TryGetValue(out var itemVersion)
            || !(await libraryItemDownloadService.FetchLibraryItemTransient(packageId, new LibraryItemId(appId.Value), itemVersion, cancellationStateQuerist.GetToken())).TryGetValue(out var item))
            return Actually.No<FlowScriptModule>();
        await using var stream = item;
        var module = await JsonSerializer.DeserializeAsync(stream, ClientCoreJsonContext.Default.ModuleDto, cancellationStateQuerist.GetToken());
        return module is null ? Actually.No<FlowScriptModule>() : new FlowScriptModule(moduleId, module.Name, module.Source).ToSome();
    }
}
