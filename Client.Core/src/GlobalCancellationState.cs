/*
 * Holds one shared cancellation source and hands out tokens linked to it.
 */
namespace Client.Core;

public class GlobalCancellationState : ICancellationStateQuerist, ICancellationStateMutator
{
    private CancellationTokenSource _cancellationTokenSource
        = new();

    public void Reset()
    {
        // Cancelling before replacing aborts every token handed out so far; later tokens link to
        // the new source.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
    }

    public CancellationToken GetToken()
    {
        return CreateLinkedTokenSource().Token;
    }

    public CancellationTokenSource CreateLinkedTokenSource()
    {
        return CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token);
    }
}
