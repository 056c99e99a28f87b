using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// Where the client starts: at home when a session with its environment is there (a restart resumes
/// the stored one), else at the login. A sign-in that never got to choose an environment is ended
/// first, so the login starts afresh.
/// </summary>
public class ApplicationStartPicker(IApplicationStateReader applicationStateReader, ISessionStateSwitcher sessionStateSwitcher)
{
    public void Switch(Action toLogin, Action toHome) => applicationStateReader.MatchClientState(() =>
    {
        if (applicationStateReader.GetSessionStateReader().IsSome())
            sessionStateSwitcher.SignOut();
        return toLogin;
    }, _ => toHome)();
}
