/*
 * An IAppLaunchInitiatorStrings with no texts; it takes translations like the other string
 * classes.
 */
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling.Launch;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling.Launch;

public sealed class AppLaunchInitiatorStrings : IAppLaunchInitiatorStrings
{
    public AppLaunchInitiatorStrings(Translations translations) { }
}
