/*
 * Downloads an organization's logo into the given logo storage using an access token, reporting
 * success.
 */
using Client.Glossary;
using Client.Core.Login;
using Client.Core.Storage;

namespace Client.Core;

public interface ILogoDownloadService
{
    Task<bool> DownloadOrganizationLogo(Installation installation, AccessToken accessToken, OrganizationId organizationId, ILogoStorage logoStorage, CancellationToken cancellationToken);
}
