/*
 * Supplies the two field labels of the basic sign-in dialog by looking up each key in the
 * translations, each with an English text.
 */
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login.BasicAuth;

public sealed class BasicAuthenticationStrings(Translations translations) : IBasicAuthenticationStrings
{
    public string Password => translations.Translate("BasicAuthentication.Password", "Password");
    public string UserName => translations.Translate("BasicAuthentication.UserName", "User name");
}
