/*
 * Gives the current cancellation token and creates linked token sources.
 */
namespace Client.Core;

public interface ICancellationStateQuerist
{
    CancellationToken GetToken();
    CancellationTokenSource CreateLinkedTokenSource();
}
