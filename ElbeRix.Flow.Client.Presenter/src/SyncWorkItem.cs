using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// One queued execution waiting to reach the server, or one that failed to.
/// </summary>
public readonly record struct SyncWorkItem(
    QueuedExecutionId QueuedExecutionId,
    string Title,
    SyncStatus Status,
    IMaybe<string> ErrorMessage,
    IMaybe<string> ErrorDetails,
    DateTimeOffset QueuedAt);
