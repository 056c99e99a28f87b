/*
 * Turns a failed RemoteResponse into either an OperationFailure or a RemoteCallFailedException.
 * Both paths map the remote status to a KnownReasonKind and use "RemoteStatus / ResponseStatus" as
 * the details. The exception path also reads the response body through ReportedErrorReader, which
 * may replace the mapped kind with errors the server or connector reported.
 */
using Client.Core.Network;
using ElbeRix.Framework.Util;

namespace Client.Core.Failures;

public static class RemoteResponseFailureExtensions
{
    public static OperationFailure ToOperationFailure(
        this RemoteResponse response,
        OperationKind kind) => response.ToOperationFailure(new OperationContext.Named(kind));

    public static OperationFailure ToOperationFailure(
        this RemoteResponse response,
        OperationContext operationContext) => new(
        operationContext,
        new FailureReason.Known(GetFailureReasonKind(response)),
        GetFailureDetails(response));

    public static async Task<RemoteCallFailedException> ToRemoteCallFailedException(
        this RemoteResponse response,
        ReportedErrorSource source,
        CancellationToken cancellationToken)
    {
        // The mapped kind is only the fallback; when Content holds no stream, the reader returns
        // it as a Known reason.
        var reason = await ReportedErrorReader.ReadFailureReason(
            response.Content.TryGetValue(out var stream) ? stream : null,
            source,
            GetFailureReasonKind(response),
            cancellationToken);
        return new RemoteCallFailedException(reason, GetFailureDetails(response));
    }

    /// <summary>
    /// Specific remote statuses take priority. Otherwise a VersionMismatch response status means
    /// the client must update, and anything else counts as a remote-reported failure.
    /// </summary>
    private static KnownReasonKind GetFailureReasonKind(RemoteResponse response) => response.RemoteStatus switch
    {
        RemoteStatusCode.Unauthorized => KnownReasonKind.SessionExpired,
        RemoteStatusCode.Forbidden => KnownReasonKind.AccessDenied,
        RemoteStatusCode.NotFound => KnownReasonKind.NotFound,
        RemoteStatusCode.UnsupportedMediaType => KnownReasonKind.InvalidResponse,
        _ => response.ResponseStatus == ResponseStatusCode.VersionMismatch
            ? KnownReasonKind.ClientUpdateRequired
            : KnownReasonKind.RemoteReportedFailure,
    };

    private static string GetFailureDetails(RemoteResponse response) =>
        $"{response.RemoteStatus} / {response.ResponseStatus}";
}
