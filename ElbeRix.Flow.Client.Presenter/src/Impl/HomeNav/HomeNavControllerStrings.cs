/*
 * Satisfies the home bar strings interface with no strings of its own.
 */
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.HomeNav;

public sealed class HomeNavControllerStrings : IHomeNavControllerStrings
{
    public HomeNavControllerStrings(Translations translations) { }
}
