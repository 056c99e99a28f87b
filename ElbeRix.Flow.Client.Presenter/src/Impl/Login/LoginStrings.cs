/*
 * Supplies the login view's error texts from the translations. The {0} in SignInFailed is filled
 * with the failure's message by the login bridge.
 */
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public sealed class LoginStrings(Translations translations) : ILoginStrings
{
    public string NoEnvironments => translations.Translate("Login.NoEnvironments", "Your account has no environment to work in. Ask your administrator for access.");
    public string SignInFailed => translations.Translate("Login.SignInFailed", "Sign-in failed: {0}");
}
