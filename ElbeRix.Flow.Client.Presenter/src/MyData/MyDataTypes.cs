namespace ElbeRix.Flow.Client.Presenter.MyData;

/// <summary>
/// How far the work of an execution, or one queued item of it, has reached the server.
/// </summary>
public enum SyncStatus
{
    Uploading,
    Synced,
    PartiallySynced,
    NotSynced,
    Syncing,
    Errored,
    Skipping,
    Skipped
}

public enum DownloadStatus
{
    Available,
    Required,
    RequiresDownload,
    Downloading,
    Ready,
    Expired,
    Corrupted,
    DataFailure
}
