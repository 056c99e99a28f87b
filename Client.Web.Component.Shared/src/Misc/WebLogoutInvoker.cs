using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace Client.Web.Component.Shared.Misc;

public class WebLogoutInvoker : ILogOutInvoker
{
    private readonly IAppSource _appSource;
    private readonly INavigationManager _navigationManager;

    public WebLogoutInvoker(IAppSource appSource, INavigationManager navigationManager, IExceptionCaughtLogger exceptionCaughtLogger)
    {
        // The command is created before the fields are assigned, but LogOut reads them only when
        // it runs; a failed log-out goes to the caught-exception logger.
        OnLogOut = new PresenterAction(LogOut, exceptionCaughtLogger.Caught);
        _appSource = appSource;
        _navigationManager = navigationManager;
    }
    
    public IStartableCommand OnLogOut { get; }

    /// <summary>
    /// Navigates to login first and then returns the logout task for the command to await.
    /// </summary>
    private Task LogOut()
    {
        _navigationManager.NavigateToLogin();
        return _appSource.Logout();
    }
}
