/*
 * Receives notice that a session has started, with its state, and that it has ended.
 */
using Client.Core.Session;

namespace Client.Core.Telemetry;

public interface ISessionTelemetryHandler
{
    void OnSessionStarted(SessionState session);
    void OnSessionEnded();
}
