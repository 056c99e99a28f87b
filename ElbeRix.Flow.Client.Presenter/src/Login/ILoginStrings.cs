/*
 * Login screen texts for when no environments are found and for a failed sign-in.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Login;

public interface ILoginStrings : IStrings
{
    string NoEnvironments { get; }
    string SignInFailed { get; }
}
