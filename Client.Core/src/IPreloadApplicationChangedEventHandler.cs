/*
 * Adds a change event on top of the inherited publishing method.
 */
namespace Client.Core;

public interface IPreloadApplicationChangedEventHandler : IPreloadApplicationChangedPublisher
{
    event EventHandler? OnPreloadApplicationsChanged;
}
