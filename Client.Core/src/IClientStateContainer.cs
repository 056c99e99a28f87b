/*
 * Reads the client state and changes it: component scripts, pinned paths per app, app packages and
 * system variables, which ReloadService puts; it also exposes the session state container.
 */
using Client.Core.Execution;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

public interface IClientStateContainer : IClientStateReader
{
    Task SetComponentScript(AppId appId, string script);
    Task PinPath(AppId appId, PinPath path);
    Task UnpinPath(AppId appId, PinPath path);
    Task PutAppPackages(IEnumerable<AppPackage> appPackages);
    Task PutEnvironmentVariables(IEnumerable<SystemVariable> variables);
    ISessionStateContainer GetSessionStateContainer();
}
