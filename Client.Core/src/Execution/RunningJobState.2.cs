/*
 * Abstract base record holding a running job's app, version, package and execution ids, its
 * preload resource map, and flags for blocking go-back and pause.
 */
using Client.Glossary;
using System.Collections.Immutable;

namespace Client.Core.Execution;

public abstract record RunningJobState(
    string AppName,
    AppId ApplicationId,
    AppVersion ApplicationVersion,
    ApplicationPackageId ApplicationPackageId,
    ExecutionId ExecutionId,
    ImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    bool PreventUserGoBack,
    bool PreventUserToPause);
