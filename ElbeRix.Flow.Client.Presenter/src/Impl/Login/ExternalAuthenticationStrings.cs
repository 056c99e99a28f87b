using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public sealed class ExternalAuthenticationStrings : IExternalAuthenticationStrings
{
    public ExternalAuthenticationStrings(Translations translations) { }
}
