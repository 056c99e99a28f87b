/*
 * Supplies the texts of an external sign-in dialog and its toasts by looking up each key in the
 * translations, each with an English text.
 */
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public sealed class ExternalAuthenticationStrings(Translations translations) : IExternalAuthenticationStrings
{
    /// <summary>
    /// The {0} in this text and in SignInFailed, SignInRequested and Title is filled by the caller
    /// with string.Format; the interactive handler uses the contract's display name.
    /// </summary>
    public string SignedIn => translations.Translate("ExternalAuthentication.SignedIn", "Signed in to {0}.");
    public string SignIn => translations.Translate("ExternalAuthentication.SignIn", "Sign in");
    public string SignInFailed => translations.Translate("ExternalAuthentication.SignInFailed", "Could not sign in to {0}.");
    public string SignInRequested => translations.Translate("ExternalAuthentication.SignInRequested", "{0} asks you to sign in. Its sign-in page opens in your browser.");
    public string Title => translations.Translate("ExternalAuthentication.Title", "Sign in to {0}");
    public string TryAgain => translations.Translate("ExternalAuthentication.TryAgain", "Try again");
}
