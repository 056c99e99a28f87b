using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home.Contextual;

public interface IContextualMenuStrings : IStrings
{
}
