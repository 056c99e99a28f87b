/*
 * Record pairing a prepared workflow execution with its app name, content key and preload resource
 * ids per variable name.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime;

namespace Client.Core.Execution;

public record PreparedExecution(
    UserWorkflowExecution Execution,
    IReadOnlyDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    string AppName,
    AppContentKey AppContentKey);
