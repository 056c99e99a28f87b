namespace Client.Core.Network;

/// <summary>
/// Tells from a platform exception whether the request reached the server.
/// </summary>
public interface IPlatformNetworkExceptionClassifier
{
    bool IsRequestNeverSent(Exception exception);
    bool IsDeliveryIndeterminate(Exception exception);
}
