using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Org;

namespace ElbeRix.Flow.Client.Presenter.Shared.Branding;

/// <summary>
/// Reads the stored logo of an organisation.
/// </summary>
public interface ILogoReader
{
    OrganizationLogoSource GetLogo(OrganizationId organizationId);
}

/// <summary>
/// Downloads the logo of an organisation.
/// </summary>
public interface ILogoDownloader
{
    Task Download(OrganizationId organizationId, CancellationToken cancellationToken);
}
