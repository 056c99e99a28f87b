/*
 * Labels for the user name and password fields of basic sign-in.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Login;

public interface IBasicAuthenticationStrings : IStrings
{
    string Password { get; }
    string UserName { get; }
}
