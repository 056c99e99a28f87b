namespace Client.Core;

public interface IResetLoadManager
{
    ValueTask Reset();
}
