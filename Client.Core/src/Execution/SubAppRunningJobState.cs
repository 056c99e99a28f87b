/*
 * Running job state for a sub-app execution, passing every shared field up to RunningJobState.
 */
using Client.Glossary;
using System.Collections.Immutable;

namespace Client.Core.Execution;

/// <summary>
/// ParentId ties this execution to the execution that started it; SubWorkflowIcon is null unless
/// given.
/// </summary>
public record SubAppRunningJobState(
    string AppName,
    AppId ApplicationId,
    AppVersion ApplicationVersion,
    ApplicationPackageId ApplicationPackageId,
    ExecutionId ExecutionId,
    ImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    ExecutionId ParentId,
    bool PreventUserGoBack,
    bool PreventUserToPause,
    string? SubWorkflowIcon = null) : RunningJobState(AppName, ApplicationId, ApplicationVersion, ApplicationPackageId, ExecutionId, PreloadResourceIdByVariableName, PreventUserGoBack, PreventUserToPause);
