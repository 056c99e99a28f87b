/*
 * Fetches the organization's logo from the cloud with a bootstrap identity built from the
 * installation, access token and organization, then streams the body into the given logo storage.
 * The result is true only when the response succeeded, carried an image content type and a content
 * stream, and the copy and flush finished.
 */
using System.Net.Http.Headers;
using Client.Glossary;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class LogoDownloadService : ILogoDownloadService
{
    private readonly IRemoteChannel _remoteChannel;
    private readonly ICloudRequests _cloudRequests;

    public LogoDownloadService(IRemoteChannel remoteChannel, ICloudRequests cloudRequests)
    {
        _remoteChannel = remoteChannel;
        _cloudRequests = cloudRequests;
    }

    public async Task<bool> DownloadOrganizationLogo(Installation installation, AccessToken accessToken, OrganizationId organizationId, ILogoStorage logoStorage, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await _remoteChannel.Get(
                _cloudRequests.GetOrganizationPhoto(),
                new RemoteIdentity.Bootstrap(installation, accessToken, organizationId),
                cancellationToken);

            if (!response.IsSuccess || !HasImageContent(response.ContentHeaders.ContentType) || !response.Content.TryGetValue(out var stream))
            {
                return false;
            }

            cancellationToken.ThrowIfCancellationRequested();

            await logoStorage.Write(organizationId, async writer =>
            {
                await stream.CopyToAsync(writer, cancellationToken);
                await writer.FlushAsync(cancellationToken);
            });

            return true;
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            return false;
        }
    }

    private static bool HasImageContent(MediaTypeHeaderValue? value)
    {
        // A missing header or media type counts as non-image; "image/png" passes,
        // "application/json" does not.
        return value?.MediaType is not null && value.MediaType.StartsWith("image/");
    }
}
