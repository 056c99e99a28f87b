using Client.Core;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;

namespace ElbeRix.Flow.Client.Presenter.Impl.Branding;

/// <summary>
/// An organisation's logo as the logo storage holds it, loading while the load manager downloads it.
/// </summary>
public class LogoReader(ILogoStorage logoStorage, IReadOnlyLoadManager<OrganizationId> downloads) : ILogoReader
{
    public OrganizationLogoSource GetLogo(OrganizationId organizationId) => new(
        organizationId.ToString(),
        () => downloads.IsDownloading(organizationId),
        () => logoStorage.Contains(organizationId),
        () => logoStorage.Read(organizationId));
}
