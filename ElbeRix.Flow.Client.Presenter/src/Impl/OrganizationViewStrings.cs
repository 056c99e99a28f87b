/*
 * Supplies the organisation view's texts, each read through Translations.Translate with its key
 * and English text on every access.
 */
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

public sealed class OrganizationViewStrings(Translations translations) : IOrganizationViewStrings
{
    public string SelectOrganizationText => translations.Translate("OrganizationView.SelectOrganizationText", "Select an organization");
    public string SignOut => translations.Translate("OrganizationView.SignOut", "Sign out");
}
