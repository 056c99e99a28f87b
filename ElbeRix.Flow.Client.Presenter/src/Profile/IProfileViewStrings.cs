/*
 * Texts of the profile view: sign-out, settings, switching environment or organisation, and
 * unsynced work.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Profile;

public interface IProfileViewStrings : IStrings
{
    string LogOutText { get; }
    string SettingsText { get; }
    string SwitchEnvironmentText { get; }
    string SwitchOrganizationText { get; }
    string UnsyncedWorkText { get; }
    string UnsyncedWorkTitle { get; }
}
