/*
 * Describes a running app execution: app identity and version, package, execution ID, preload
 * resource IDs per variable name, and whether the user may go back or pause. The local variant
 * adds component versions per app, an optional content key, script modules by name and module
 * providers, all of which must be assigned even where null is allowed.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Commands;
using ElbeRix.Flow.Engine.Model;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Client.Core.Execution;

public record RunningJobState
{
    public required string AppName { get; init; }
    public required Client.Glossary.AppId ApplicationId { get; init; }
    public required Client.Glossary.AppVersion ApplicationVersion { get; init; }
    public required Client.Glossary.ApplicationPackageId ApplicationPackageId { get; init; }
    public required Client.Glossary.ExecutionId ExecutionId { get; init; }
    public required ImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName { get; init; }
    /// <summary>
    /// As a required member it must be set by every object initializer, so the false default is
    /// never what callers rely on.
    /// </summary>
    public required bool PreventUserGoBack { get; init; } = false;
    public required bool PreventUserToPause { get; init; } = false;
}

public record LocalRunningJobState : RunningJobState
{
    public required IReadOnlyDictionary<AppId, AppVersion> ComponentVersions { get; init; }
    public required AppContentKey? AppContentKey { get; init; }

    public required IReadOnlyDictionary<string, ModuleId>? ScriptModules { get; init; }
    public required IReadOnlyList<ModuleProvider>? ModuleProviders { get; init; }
}
