/*
 * Job state record for a diagnostic queued execution, carrying a parent execution id alongside the
 * running-job fields it passes to RunningJobState.
 */
using Client.Glossary;
using Engine.Scripting2;
using System.Collections.Immutable;

namespace Client.Core.Execution;

/// <summary>
/// ParentId is the only field not forwarded to the base record.
/// </summary>
public record DiagnosticQueuedExecutionJobState(
    string AppName,
    AppId ApplicationId,
    AppVersion ApplicationVersion,
    ApplicationPackageId ApplicationPackageId,
    ExecutionId ExecutionId,
    ImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    ExecutionId ParentId,
    bool PreventUserGoBack,
    bool PreventUserToPause)
    : RunningJobState(AppName, ApplicationId, ApplicationVersion, ApplicationPackageId, ExecutionId, PreloadResourceIdByVariableName, PreventUserGoBack, PreventUserToPause)
{ }
