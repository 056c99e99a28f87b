using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Login;

/// <summary>
/// Which installation the user signs in to; a handler hears of every change.
/// </summary>
public interface IInstallationSelection
{
    LoginInstallation GetInstallation();
    void SetInstallation(LoginInstallation installation);
    void SetOnNewInstallationHandler(Action<LoginInstallation> onInstallationChanged);
}

/// <summary>
/// The kind of user signed in: none yet, a normal user, one who may only run apps, a designer
/// testing apps, or a user of this device only.
/// </summary>
public enum UserType
{
    Empty,
    Normal,
    Explorer,
    Developer,
    Local
}

public class UserLoggedInState
{
    public UserType UserType { get; set; }
}

/// <summary>
/// How an execution runs: on its own, or inside the portal, which may keep it from pausing.
/// </summary>
public enum RunMode
{
    Standalone,
    Portal
}

public static class RunModeExtensions
{
    public static bool CanBePaused(this RunMode runMode) => runMode == RunMode.Standalone;

    public static bool ShowPortalExpand(this RunMode runMode) => runMode == RunMode.Portal;
}

/// <summary>
/// Tells the portal that hosts the client when an execution ends.
/// </summary>
public interface IPortalNavigationHandler
{
    ValueTask OnExecutionCompletion(RunMode runStateRunMode);
}
