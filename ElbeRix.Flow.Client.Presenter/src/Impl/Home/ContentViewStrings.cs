/*
 * An IContentViewStrings that carries no texts of its own.
 */
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class ContentViewStrings : IContentViewStrings
{
    public ContentViewStrings(Translations translations) { }
}
