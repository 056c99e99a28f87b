using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// One queued execution waiting to reach the server, or one that failed to (the failure's title is the
/// name of the step that failed, empty when it names none).
/// </summary>
public readonly record struct SyncWorkItem(
    QueuedExecutionId QueuedExecutionId,
    string Title,
    SyncStatus Status,
    string ErrorTitle,
    IMaybe<string> ErrorMessage,
    IMaybe<string> ErrorDetails,
    DateTimeOffset QueuedAt);
