using System.Collections.Generic;
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;

namespace Client.Core.Execution
{
    /// <summary>
    /// Represents the state of a running job that belongs to a locally accessible version of an application.
    /// </summary>
    /// <param name="ComponentVersions">The versions of the components (apps, libraries etc.) that this app can currently uses.</param>
    /// <param name="AppContentKey">
    /// Content Key used for loading this version from data storage.
    /// </param>
    /// <param name="ScriptModules">
    /// The current PersistentIds corresponding to script modules that are associated with this app version. This mapping may be updated when a new version of the app is activated, i.e. while the associated job is still running.
    /// Keys are GUIDs in string representation in all lower case. Values are script module ids.
    /// </param>
    /// <param name="ModuleProviders">
    /// Script modules added at runtime by plugin-type components via StateBridge.AddModuleData.
    /// Each entry contains the PersistentId and sidecar JSON of the added script module.
    /// </param>
    public record LocalRunningJobState(
        string AppName,
        AppId ApplicationId,
        AppVersion ApplicationVersion,
        ApplicationPackageId ApplicationPackageId,
        IReadOnlyDictionary<AppId, AppVersion> ComponentVersions,
        ExecutionId ExecutionId,
        ImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
        bool PreventUserGoBack,
        bool PreventUserToPause,
        AppContentKey? AppContentKey,
        IReadOnlyDictionary<string, ModuleId>? ScriptModules = null,
        IReadOnlyList<ModuleProvider>? ModuleProviders = null) : RunningJobState(AppName, ApplicationId,
        ApplicationVersion, ApplicationPackageId, ExecutionId, PreloadResourceIdByVariableName, PreventUserGoBack,
        PreventUserToPause);
}
