/*
 * Texts used while authenticating again: progress, cancel, a prompt to reauthenticate, and the
 * message shown after the user cancels.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IInteractiveAuthenticationStrings : IStrings
{
    string Authenticating { get; }
    string Cancel { get; }
    string Reauthenticate { get; }
    string ReauthenticateMessage { get; }
    string UserCanceledReauthentication { get; }
}
