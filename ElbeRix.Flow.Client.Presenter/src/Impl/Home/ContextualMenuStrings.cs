using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class ContextualMenuStrings : IContextualMenuStrings
{
    public ContextualMenuStrings(Translations translations) { }
}
