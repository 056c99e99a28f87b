namespace Client.Core;

public interface ICancellationStateMutator
{
    void Reset();
}
