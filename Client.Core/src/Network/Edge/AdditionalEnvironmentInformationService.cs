/*
 * Fetches the extra environment information for an organization's environment over a bootstrap
 * identity, and yields an edge URL only when every check passes. ResolveEdgeUrl handles transport
 * and JSON parsing, then hands the parsed object, the raw body bytes and the response headers to
 * Resolve. Resolve requires, in order, an edge environment kind, an absolute https server address,
 * a signature header, and the verifier's approval of the exact body bytes. Each rejection gives
 * null, and so do the three caught exception kinds.
 */
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Login;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using ElbeRix.Framework.Util;
using System.Net.Http.Headers;
using System.Text.Json;
using JsonException = System.Text.Json.JsonException;

namespace Client.Core.Network.Edge;

public class AdditionalEnvironmentInformationService(
    IRemoteChannel remoteChannel,
    ICloudRequests cloudRequests,
    IEdgeSignatureVerifier edgeSignatureVerifier) : IAdditionalEnvironmentInformationService
{
    /// <summary>
    /// Header holding the signature over the raw body; when it is missing or empty, Resolve returns
    /// null before the verifier is called.
    /// </summary>
    private const string SignatureHeader = "X-Signature";
    /// <summary>
    /// Optional header; when it is absent, keyId stays empty and the verifier is still called with
    /// that empty id.
    /// </summary>
    private const string SignatureKeyIdHeader = "X-Signature-Key-Id";

    public async Task<EdgeUrl?> ResolveEdgeUrl(
        Installation installation,
        OrganizationId organizationId,
        EnvironmentId environmentId,
        AccessToken accessToken,
        CancellationToken cancellationToken)
    {
        try
        {
            using var response = await remoteChannel.Get(
                cloudRequests.GetAdditionalEnvironmentInformation(organizationId, environmentId),
                new RemoteIdentity.Bootstrap(installation, accessToken),
                cancellationToken);

            if (!response.IsSuccess || !response.Content.TryGetValue(out var content))
            {
                return null;
            }

            // The body is buffered once so the same bytes are both deserialized and checked; a
            // re-serialized object need not match the signed bytes.
            await using var buffer = new MemoryStream();
            await content.CopyToAsync(buffer, cancellationToken);
            var signedBody = buffer.ToArray();

            var dto = JsonSerializer.Deserialize(signedBody, ClientCoreJsonContext.Default.EnvironmentClientResponse);

            return await Resolve(dto, signedBody, response.Headers, installation);
        }
        catch (Exception caught) when (caught is RemoteCallFailedException or JsonException or NotSupportedException)
        {
            return null;
        }
    }

    private async Task<EdgeUrl?> Resolve(
        EnvironmentClientResponse? dto,
        byte[] signedBody,
        HttpHeaders responseHeaders,
        Installation installation)
    {
        // Returns null for a null object, any kind other than Edge, or a null or empty server
        // address.
        if (dto is not { EnvironmentKind: EnvironmentKindDto.Edge, LocalExecutionServer: { Length: > 0 } lesUrl })
        {
            return null;
        }

        if (!IsAbsoluteHttpsUrl(lesUrl))
        {
            return null;
        }

        if (!TryGetSignature(responseHeaders, out var signature, out var keyId))
        {
            return null;
        }

        return await edgeSignatureVerifier.CheckSignature(signedBody, signature, installation, keyId)
            ? new EdgeUrl(lesUrl)
            : null;
    }

    private static bool IsAbsoluteHttpsUrl(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps;

    /// <summary>
    /// Both out values start empty so every false return leaves them defined; only the first value
    /// of each header is used.
    /// </summary>
    private static bool TryGetSignature(HttpHeaders responseHeaders, out string signature, out string keyId)
    {
        signature = string.Empty;
        keyId = string.Empty;

        if (!responseHeaders.TryGetValues(SignatureHeader, out var signatureValues))
        {
            return false;
        }

        signature = signatureValues.FirstOrDefault() ?? string.Empty;
        if (signature.Length == 0)
        {
            return false;
        }

        if (responseHeaders.TryGetValues(SignatureKeyIdHeader, out var keyIdValues))
        {
            keyId = keyIdValues.FirstOrDefault() ?? string.Empty;
        }

        return true;
    }
}
