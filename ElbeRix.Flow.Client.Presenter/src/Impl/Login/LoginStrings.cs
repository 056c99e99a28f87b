using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public sealed class LoginStrings : ILoginStrings
{
    public LoginStrings(Translations translations) { }
}
