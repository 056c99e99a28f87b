/*
 * Read-only queries over a ClientState. App lookups go through the Apps cache keyed by AppId and
 * then, where needed, through AppPackages. Preload selection walks the packages directly, and the
 * variable helpers summarize or convert the environment variables.
 */
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core;

public static class ClientStateExtension {
    /// <summary>
    /// Finds an app by its ID and returns it together with the app package it belongs to. 
    /// </summary>
    public static IMaybe<(AppPackage package, App app)> FindApp(this ClientState state, AppId appId) {
        if (!state.Apps.TryGetValue(appId, out var tuple)) {
            return new None<(AppPackage, App)>();
        }

        // The cache can name a package id that AppPackages no longer holds; in that case the
        // result is None.
        return state.AppPackages.TryGetValue(tuple.Item1, out var package) ? new Some<(AppPackage, App)>((package, tuple.Item2)) : new None<(AppPackage, App)>();
    }

    /// <summary>
    /// Finds an app by its ID and version
    /// </summary>
    public static IMaybe<(App app, ApplicationPackageId appPackageId)> FindAppWithVersion(this ClientState state, AppVersionReference appVersionReference) {
        if (!state.Apps.TryGetValue(appVersionReference.AppId, out var tuple)) {
            return new None<(App, ApplicationPackageId)>();
        }

        // The cache holds a single App per AppId, so a request for any other version gives None
        // rather than a search of the package's versions.
        return tuple.Item2.VersionId != appVersionReference.AppVersion
            ? new None<(App, ApplicationPackageId)>()
            : new Some<(App, ApplicationPackageId)>((tuple.Item2, tuple.Item1));
    }

    /// <summary>
    /// Finds all apps that should be preloaded.
    /// </summary>
    public static IReadOnlyList<(App App, ApplicationPackageId PackageId)> FindPreloadApps(this ClientState state) {
        return state.AppPackages.Values
            .SelectMany(package => package.AppVersions.Select(x => (x, package.Id)))
            .Where(x => x.x is { HasPreload: true, HasErrors: false, ShowInClients: true }).ToList();
    }

    public static DateTimeOffset GetLatestVariableUpdate(this ClientState state) {
        // Max throws on an empty sequence, so UnixEpoch stands in as the oldest time when there
        // are no variables.
        return state.EnvironmentVariables.IsEmpty ? DateTimeOffset.UnixEpoch : state.EnvironmentVariables.Max(x => x.Value.LastUpdate);
    }

    public static Value GetEnvironmentVariable(this ClientState state) {
        // The record is keyed by variable Name, not Id; two variables with the same Name make
        // ToDictionary throw.
        return state.EnvironmentVariables.IsEmpty
            ? ValueFactory.Instance.Null()
            : ValueFactory.Instance.Record(state.EnvironmentVariables.ToDictionary(e => e.Value.Name, e => ValueFactory.Instance.Text(e.Value.Value)));
    }
}
