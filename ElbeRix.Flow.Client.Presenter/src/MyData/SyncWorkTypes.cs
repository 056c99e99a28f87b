using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.MyData;

/// <summary>
/// A day heading in the list of sync work.
/// </summary>
public record SyncWorkCategory(DateTimeOffset Date);

/// <summary>
/// The queued work of one execution: how much of it reached the server.
/// </summary>
public record SyncWorkGroupInfo(ExecutionId ExecutionId, string Title, SyncStatus Status, DateTimeOffset CreatedAt, string FormattedCompletionCounter);
