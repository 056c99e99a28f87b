using Client.Core;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Branding;

/// <summary>
/// Downloads an organisation's logo (Client.Core's /users/v1/photo for the organisation) with the
/// session's tokens into the logo storage; without a session there is nothing to download with.
/// </summary>
public class LogoDownloader(ILogoDownloadService logoDownloadService, ILogoStorage logoStorage, ITokenStateProvider tokenStateProvider) : ILogoDownloader
{
    public async Task Download(OrganizationId organizationId, CancellationToken cancellationToken)
    {
        if (tokenStateProvider.GetTokenState().TryGetValue(out var tokenState))
            await logoDownloadService.DownloadOrganizationLogo(tokenState.Installation, tokenState.AccessToken, organizationId, logoStorage, cancellationToken);
    }
}
