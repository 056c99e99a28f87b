/*
 * Downloads the offline dependencies as one cancellable operation.
 */
namespace Client.Core;

public interface IOfflineDependencyDownloader
{
    Task DownloadOfflineDependencies(CancellationToken cancellationToken);
}
