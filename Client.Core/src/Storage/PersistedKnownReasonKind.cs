/*
 * Enumerates fourteen stored known failure reasons, covering session, cancellation, timeout,
 * server and connectivity cases.
 */
namespace Client.Core.Storage;

public enum PersistedKnownReasonKind
{
    SessionExpired,
    SignInCancelled,
    Offline,
    ConnectivityTimeout,
    Timeout,
    Cancelled,
    ServerError,
    NotFound,
    AccessDenied,
    InvalidResponse,
    ServerUnreachable,
    ConnectionInterrupted,
    HostNotFound,
    SecureConnectionFailed
}
