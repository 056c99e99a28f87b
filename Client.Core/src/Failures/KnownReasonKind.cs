/*
 * Known failure reasons, used through FailureReason.Known; ReloadService reports unreadable
 * responses as InvalidResponse, for example.
 */
namespace Client.Core.Failures;

public enum KnownReasonKind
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
    SecureConnectionFailed,
    ServiceUnavailable,
    ClientUpdateRequired,
    RemoteReportedFailure,
}
