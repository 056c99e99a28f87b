namespace ElbeRix.Flow.Client.Presenter.Values;

public enum LoginInstallation
{
    Trunk,
    QA,
    Stage,
    Live
}
