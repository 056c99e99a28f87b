/*
 * Returns an organization's languages, reading them from the supplied storage when it can and
 * otherwise fetching them from the cloud. GetLanguages checks storage first. A stored entry that
 * exists but cannot be read is cleared, and the call then falls through to FetchLanguages.
 * FetchLanguages requests the list with a bootstrap identity, deserializes the JSON body, writes
 * the response to storage and maps it to Language records. Failed responses, remote call failures
 * and cancellation all yield an empty list, which is not stored.
 */
using System.Linq;
using System.Text.Json;
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Languages;

public class OrganizationLanguageService(
    IRemoteChannel remoteChannel,
    ICloudRequests cloudRequests) : IOrganizationLanguageService
{
    public async ValueTask<List<Language>> GetLanguages(
        Installation installation,
        AccessToken accessToken,
        OrganizationId organizationId,
        ILanguageStorage languageStorage,
        CancellationToken cancellationToken)
    {
        if (await languageStorage.Contains(organizationId))
        {
            if ((await languageStorage.Read(organizationId)).TryGetValue(out var cached))
            {
                return cached;
            }

            await languageStorage.ClearOrganization(organizationId);
        }

        return await FetchLanguages(installation, accessToken, organizationId, languageStorage, cancellationToken);
    }

    private async ValueTask<List<Language>> FetchLanguages(
        Installation installation,
        AccessToken accessToken,
        OrganizationId organizationId,
        ILanguageStorage languageStorage,
        CancellationToken cancellationToken)
    {
        try
        {
            using var response = await remoteChannel.Get(
                cloudRequests.GetOrganizationLanguages(organizationId),
                new RemoteIdentity.Bootstrap(installation, accessToken),
                cancellationToken);

            if (!response.IsSuccess || !response.Content.TryGetValue(out var stream))
            {
                return [];
            }

            // Cancellation here is caught below and becomes an empty list rather than an
            // exception.
            cancellationToken.ThrowIfCancellationRequested();
            var dto = await JsonSerializer.DeserializeAsync(
                stream,
                ClientCoreJsonContext.Default.LanguageResponseDto,
                cancellationToken);

            // A JSON null body ends in this exception, which the catch filter does not handle, so
            // it reaches the caller.
            if (dto == null)
            {
                throw new LanguageSerializationException("Unable to deserialize language response due to invalid JSON format");
            }

            // The full response is stored before mapping, so a later GetLanguages call can serve
            // it without a remote call.
            await languageStorage.Write(dto);

            // For example, an entry with code "de" and name "German" becomes Language("de",
            // "German").
            return dto.Languages.Select(l => new Language(l.Code, l.Name)).ToList();
        }
        catch (Exception e) when (e is RemoteCallFailedException or OperationCanceledException)
        {
            return [];
        }
    }
}
