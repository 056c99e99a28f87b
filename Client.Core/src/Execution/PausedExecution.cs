/*
 * Bundles a paused workflow execution with its app name, app content key, and preload resource ids
 * keyed by variable name.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime;
using System.Collections.Immutable;

namespace Client.Core.Execution;

public record PausedExecution(
	UserWorkflowExecution Execution,
	IReadOnlyDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
	string AppName,
	AppContentKey AppContentKey);
