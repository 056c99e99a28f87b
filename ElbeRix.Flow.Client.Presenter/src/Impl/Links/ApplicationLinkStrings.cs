/*
 * Satisfies the app link strings interface with no strings of its own.
 */
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

public sealed class ApplicationLinkStrings : IApplicationLinkStrings
{
    public ApplicationLinkStrings(Translations translations) { }
}
