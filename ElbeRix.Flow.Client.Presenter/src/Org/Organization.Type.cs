/*
 * An organisation's id, name and logo source; GetLogo returns Logo unchanged.
 */
using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Org;

public record Organization(OrganizationId Id, string Name, OrganizationLogoSource Logo)
{
    public OrganizationLogoSource GetLogo() => Logo;
}
