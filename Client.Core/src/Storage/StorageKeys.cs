/*
 * Defines constant string keys for stored sessions, executions, treasures, preload data, inbox
 * metadata, languages and telemetry spans.
 */
namespace Client.Core.Storage;

public static class StorageKeys
{
    /// <summary>
    /// These are const, so their values are copied into compiled callers, and every assembly that
    /// references a changed value must be rebuilt.
    /// </summary>
    public const string SessionsKey = "sessions";
    public const string ExecutionsKey = "execs";
    public const string ExecutionKey = "exec";
    public const string ExecutionTreasureKey = "etreasure";
    public const string StateKey = "state";
    public const string SubTasksExecutionKey = "tasks";
    public const string PreloadKey = "preload";
    public const string FlowScriptLocalStorageKey = "flowScriptLocalStorage";
    public const string QueuedKey = "queued";
    public const string PreloadDataKey = "preload.data";
    public const string InboxMetadataKey = "inbox.metadata";
    public const string RunningTasksMetadataKey = "runningTasks.metadata";
    public const string TaskDataKey = "taskData";
    public const string BinariesKey = "binaries";
    public const string LanguagesKey = "languages";
    public const string TelemetrySpansKey = "telemetrySpans";
}
