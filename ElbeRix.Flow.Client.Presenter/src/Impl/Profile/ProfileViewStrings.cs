using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Profile;

public sealed class ProfileViewStrings(Translations translations) : IProfileViewStrings
{
    public string LogOutText => translations.Translate("ProfileView.LogOutText", "Log out");
    public string SettingsText => translations.Translate("ProfileView.SettingsText", "Settings");
    public string SwitchEnvironmentText => translations.Translate("ProfileView.SwitchEnvironmentText", "Switch environment");
    public string SwitchOrganizationText => translations.Translate("ProfileView.SwitchOrganizationText", "Switch organization");
}
