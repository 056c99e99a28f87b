using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login.BasicAuth;

public sealed class BasicAuthenticationStrings : IBasicAuthenticationStrings
{
    public BasicAuthenticationStrings(Translations translations) { }
}
