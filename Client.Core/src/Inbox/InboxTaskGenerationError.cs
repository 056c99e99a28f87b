/*
 * Reasons inbox task generation can fail, mostly about the state of preload data.
 */
namespace Client.Core.Inbox;

public enum InboxTaskGenerationError
{
    Unknown,
    MissingPreloadData,
    PreloadDataDownloading,
    ExpiredPreloadData,
    ExpiredPreloadDataCacheable,
}
