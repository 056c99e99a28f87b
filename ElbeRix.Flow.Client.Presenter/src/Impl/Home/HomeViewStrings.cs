/*
 * Gives the home view its texts. Each property is a getter, so every read translates again by a
 * "HomeView." key, with the English text passed beside it.
 */
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class HomeViewStrings(Translations translations) : IHomeViewStrings
{
    /// <summary>
    /// Application and Applications hold the singular and plural of the same word.
    /// ApplicationsOver5 translates under its own key, so a language can word it differently even
    /// though the English text is the same.
    /// </summary>
    public string Application => translations.Translate("HomeView.Application", "application");
    public string ApplicationPackages => translations.Translate("HomeView.ApplicationPackages", "Application packages");
    public string ApplicationSavedErrors => translations.Translate("HomeView.ApplicationSavedErrors", "This application has saved errors");
    public string Applications => translations.Translate("HomeView.Applications", "applications");
    public string ApplicationsOver5 => translations.Translate("HomeView.ApplicationsOver5", "applications");
    public string Favorites => translations.Translate("HomeView.Favorites", "Favorites");
    public string InboxFailLoad => translations.Translate("HomeView.InboxFailLoad", "The inbox could not be loaded");
    public string MyData => translations.Translate("HomeView.MyData", "My data");
    /// <summary>
    /// This is a text, not a number, so its wording comes from the translation.
    /// </summary>
    public string NbrOfInboxItemsMaxCount => translations.Translate("HomeView.NbrOfInboxItemsMaxCount", "999+");
    public string Paused => translations.Translate("HomeView.Paused", "Paused");
    public string Reload => translations.Translate("HomeView.Reload", "Reload");
    public string SearchHint => translations.Translate("HomeView.SearchHint", "Search");
}
