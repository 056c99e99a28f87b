/*
 * Texts for an external sign-in: its title, the request, success, failure and retry.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Login;

public interface IExternalAuthenticationStrings : IStrings
{
    string SignedIn { get; }
    string SignIn { get; }
    string SignInFailed { get; }
    string SignInRequested { get; }
    string Title { get; }
    string TryAgain { get; }
}
