/*
 * Formats reported errors as display text, one line per error.
 */
namespace Client.Core.Failures;

public static class ReportedErrorTextExtensions
{
    public static string ToDisplayText(this IReadOnlyList<ReportedError> errors) =>
        string.Join(Environment.NewLine, errors.Select(ToDisplayText));

    /// <summary>
    /// A code adds a "[code] " prefix, and TrimEnd drops the trailing space when the message is
    /// empty.
    /// </summary>
    private static string ToDisplayText(ReportedError error) => error.Code.HasValue
        ? $"[{error.Code}] {error.Message}".TrimEnd()
        : error.Message;
}
