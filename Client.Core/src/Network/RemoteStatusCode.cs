namespace Client.Core.Network;

/// <summary>
/// The HTTP status of a reply, reduced to the cases the client handles.
/// </summary>
public enum RemoteStatusCode
{
    Success,
    OkWithAlerts,
    Accepted,
    UnsupportedMediaType,
    Unauthorized,
    Forbidden,
    NotFound,
    Failure,
}
