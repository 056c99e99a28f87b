using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Login;

public interface ILoginStrings : IStrings
{
}
