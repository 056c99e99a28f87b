using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IInteractiveAuthenticationStrings : IStrings
{
}
