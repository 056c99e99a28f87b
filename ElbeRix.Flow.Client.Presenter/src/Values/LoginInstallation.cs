using Client.Core;

namespace ElbeRix.Flow.Client.Presenter.Values;

public enum LoginInstallation
{
    Trunk,
    QA,
    Stage,
    Live
}

public static class InstallationExtensions
{
    /// <summary>
    /// The login's name for an installation; without one, the live installation.
    /// </summary>
    public static LoginInstallation Convert(this Installation? installation) => installation switch
    {
        Installation.Trunk => LoginInstallation.Trunk,
        Installation.QA => LoginInstallation.QA,
        Installation.Stage => LoginInstallation.Stage,
        _ => LoginInstallation.Live
    };
}
