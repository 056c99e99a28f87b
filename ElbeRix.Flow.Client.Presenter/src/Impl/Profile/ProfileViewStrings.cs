/*
 * Gives the profile menu its texts from the translations, each under a "ProfileView." key with the
 * English text passed as the fallback. Each property translates on every read, so a language
 * change shows on the next read.
 */
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Profile;

public sealed class ProfileViewStrings(Translations translations) : IProfileViewStrings
{
    public string LogOutText => translations.Translate("ProfileView.LogOutText", "Log out");
    public string SettingsText => translations.Translate("ProfileView.SettingsText", "Settings");
    public string SwitchEnvironmentText => translations.Translate("ProfileView.SwitchEnvironmentText", "Switch environment");
    public string SwitchOrganizationText => translations.Translate("ProfileView.SwitchOrganizationText", "Switch organization");
    /// <summary>
    /// The warning text about work still waiting to be sent; it pairs with UnsyncedWorkTitle.
    /// </summary>
    public string UnsyncedWorkText => translations.Translate("ProfileView.UnsyncedWorkText", "Work of this environment still waits to be sent to the server. It is sent only once you open the environment again.");
    public string UnsyncedWorkTitle => translations.Translate("ProfileView.UnsyncedWorkTitle", "Unsynced work");
}
