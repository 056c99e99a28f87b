/*
 * Environment view texts, read anew from the translations under "EnvironmentView." plus the
 * property name on each access.
 */
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

public sealed class EnvironmentViewStrings(Translations translations) : IEnvironmentViewStrings
{
    /// <summary>
    /// Key "Logout", English text "Log out" as two words.
    /// </summary>
    public string Logout => translations.Translate("EnvironmentView.Logout", "Log out");
    public string OrganizationsText => translations.Translate("EnvironmentView.OrganizationsText", "Organizations");
    public string SelectEnvironmentText => translations.Translate("EnvironmentView.SelectEnvironmentText", "Select an environment");
}
