/*
 * Enumerates four network retry modes: none, failed send, indeterminate delivery and server
 * failure.
 */
namespace Client.Core.Network;

public enum NetworkRetryMode
{
    None,
    FailedToSend,
    DeliveryIndeterminate,
    ServerFailure
}
