/*
 * Publishes a change of preload applications, with no payload.
 */
namespace Client.Core;

public interface IPreloadApplicationChangedPublisher
{
    void PublishPreloadApplicationsChanged();
}
