using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public sealed class LocalDataResourceContextualMenuStrings : ILocalDataResourceContextualMenuStrings
{
    public LocalDataResourceContextualMenuStrings(Translations translations) { }
}
