/*
 * JSON helpers for ReadFailureReason. IsJson checks only whether the body parses, and
 * TryReadErrors maps it through ErrorsContainerDto to ReportedError entries.
 */
using System.Text.Json;
using Client.Core.Contract;

namespace Client.Core.Failures;

public static partial class ReportedErrorReader
{
    private static bool IsJson(byte[] body)
    {
        try
        {
            using var _ = JsonDocument.Parse(body);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static List<ReportedError> TryReadErrors(byte[] body)
    {
        try
        {
            // Valid JSON of the wrong shape yields an empty list instead of throwing, so the
            // caller falls back to its default reason.
            return ToReportedErrors(JsonSerializer.Deserialize(
                body,
                ClientCoreJsonContext.Default.ErrorsContainerDto));
        }
        catch (Exception exception) when (
            exception is JsonException or NotSupportedException)
        {
            return [];
        }
    }

    /// <summary>
    /// Entries with neither a code nor a non-blank message are dropped, and a null container or
    /// Errors list gives an empty list.
    /// </summary>
    private static List<ReportedError> ToReportedErrors(ErrorsContainerDto? container) =>
        (container?.Errors ?? [])
        .Where(error => error.Code.HasValue || !string.IsNullOrWhiteSpace(error.Message))
        .Select(error => new ReportedError(error.Code, error.Message))
        .ToList();
}
