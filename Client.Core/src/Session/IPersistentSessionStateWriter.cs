/*
 * Writes or clears persisted session state asynchronously.
 */
namespace Client.Core.Session;

public interface IPersistentSessionStateWriter
{
    ValueTask Write(SessionState sessionState);
    ValueTask Clear();
}
