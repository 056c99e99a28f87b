/*
 * Contract for being told, asynchronously, which apps changed in a reload.
 */
namespace Client.Core.Applications;

public interface IAppChangesListener
{
    Task OnAppsChanged(AppChanges appChanges);
}
