/*
 * Sign-in and sign-in-again texts for interactive authentication. Each property calls Translate on
 * every read, passing its key together with the English text written beside it, so no text is held
 * by this class between reads.
 */
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

public sealed class InteractiveAuthenticationStrings(Translations translations) : IInteractiveAuthenticationStrings
{
    public string Authenticating => translations.Translate("InteractiveAuthentication.Authenticating", "Signing in...");
    public string Cancel => translations.Translate("InteractiveAuthentication.Cancel", "Cancel");
    public string Reauthenticate => translations.Translate("InteractiveAuthentication.Reauthenticate", "Sign in again");
    public string ReauthenticateMessage => translations.Translate("InteractiveAuthentication.ReauthenticateMessage", "Your session has expired. Please sign in again.");
    public string UserCanceledReauthentication => translations.Translate("InteractiveAuthentication.UserCanceledReauthentication", "Sign-in was canceled.");
}
