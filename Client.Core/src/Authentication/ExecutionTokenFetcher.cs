/*
 * Fetches an execution token for an application package. The request goes to the cloud for the
 * session's organization and environment, over a channel that uses the session as identity. A
 * successful response body is read whole and returned trimmed. A failed status is mapped to an
 * acquisition error, and a success without a body counts as malformed.
 */
using System.Threading;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

internal sealed class ExecutionTokenFetcher(IRemoteChannel b2COnlyChannel, ICloudRequests cloudRequests) : IExecutionTokenFetcher
{
    private readonly IRemoteChannel _b2COnlyChannel = b2COnlyChannel;
    private readonly ICloudRequests _cloudRequests = cloudRequests;

    public async Task<Result<string, ExecutionTokenAcquisitionError>> AcquireToken(SessionState session, ApplicationPackageId packageId, CancellationToken cancellationToken)
    {
        var endpoint = _cloudRequests.GetExecutionToken(session.CustomerEnvironment.Organization, session.CustomerEnvironment.Environment, packageId);

        // The response is disposed when the method returns, after the body has been fully read.
        using var response = await _b2COnlyChannel.Get(endpoint, new RemoteIdentity.Session(session), cancellationToken);

        if (!response.IsSuccess)
        {
            // Only not found, unauthorized and forbidden get their own error; every other status
            // maps to ServiceUnavailable.
            return MapErrorStatus(response.RemoteStatus);
        }

        if (!response.Content.TryGetValue(out var body))
        {
            return ExecutionTokenAcquisitionError.Malformed;
        }

        using var reader = new StreamReader(body);
        var raw = await reader.ReadToEndAsync(cancellationToken);
        // Trimming removes surrounding whitespace such as a trailing newline, so a body of "abc\n"
        // yields "abc".
        return raw.Trim();
    }

    /// <summary>
    /// Unauthorized maps to AuthenticationRequired, while Forbidden maps to Unauthorized.
    /// </summary>
    private static ExecutionTokenAcquisitionError MapErrorStatus(RemoteStatusCode status) =>
        status switch
        {
            RemoteStatusCode.NotFound => ExecutionTokenAcquisitionError.EnvironmentUnsupported,
            RemoteStatusCode.Unauthorized => ExecutionTokenAcquisitionError.AuthenticationRequired,
            RemoteStatusCode.Forbidden => ExecutionTokenAcquisitionError.Unauthorized,
            _ => ExecutionTokenAcquisitionError.ServiceUnavailable,
        };
}

internal readonly record struct VersionedExecutionToken(ExecutionToken Token, long Version);
