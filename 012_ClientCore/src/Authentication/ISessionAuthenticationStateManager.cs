namespace Client.Core.Authentication;

public interface ISessionAuthenticationStateManager
{
    Task<T> ExecuteWithPendingState<T>(Func<Task<T>> operation);
}
