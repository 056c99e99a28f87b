/*
 * Reads an error response body and turns it into a FailureReason, returning a Known fallback
 * whenever nothing usable is found.
 */
using System.Text.Json;
using Client.Core.Contract;
using ElbeRix.Framework.Util;

namespace Client.Core.Failures;

public static partial class ReportedErrorReader
{
    private const int MaxRawBodyLength = 4_000;

    public static async Task<FailureReason> ReadFailureReason(
        Stream? stream,
        ReportedErrorSource source,
        KnownReasonKind fallback,
        CancellationToken cancellationToken)
    {
        if (stream is not { CanRead: true })
        {
            return new FailureReason.Known(fallback);
        }

        var body = await ReadBody(stream, cancellationToken);
        if (body.Length == 0)
        {
            return new FailureReason.Known(fallback);
        }

        // A non-JSON body, such as plain text, becomes a single ReportedError holding up to 4,000
        // characters; text that is only whitespace falls back.
        if (!IsJson(body))
        {
            var rawBody = DecodeRawBody(body);
            return rawBody.Length == 0
                ? new FailureReason.Known(fallback)
                : CreateFailureReason(source, [new ReportedError(rawBody)]);
        }

        // JSON that parses but yields no usable errors also falls back.
        var errors = TryReadErrors(body);
        return errors.Count == 0
            ? new FailureReason.Known(fallback)
            : CreateFailureReason(source, errors);
    }

    /// <summary>
    /// Only the Connector source gives ConnectorReported; every other source gives ServerReported.
    /// </summary>
    internal static FailureReason CreateFailureReason(
        ReportedErrorSource source,
        IReadOnlyList<ReportedError> errors) => source == ReportedErrorSource.Connector
        ? new FailureReason.ConnectorReported(errors)
        : new FailureReason.ServerReported(errors);
}
