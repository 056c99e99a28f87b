/*
 * Localised texts of the environment view: logout, organisations and the environment prompt.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Env;

public interface IEnvironmentViewStrings : IStrings
{
    string Logout { get; }
    string OrganizationsText { get; }
    string SelectEnvironmentText { get; }
}
