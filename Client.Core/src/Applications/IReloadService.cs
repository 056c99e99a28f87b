namespace Client.Core.Applications;

/// <summary>
/// Reloads the app packages and system variables of the current state and tells listeners of
/// changed apps.
/// </summary>
public interface IReloadService
{
    Task ReloadPackages(IClientStateContainer clientStateContainer, CancellationToken cancellationToken);
    Task ReloadVariables(IClientStateContainer clientStateContainer, CancellationToken cancellationToken);
    void SubscribeToAppChanges(IAppChangesListener listener);
    void UnsubscribeToAppChanges(IAppChangesListener listener);
}
