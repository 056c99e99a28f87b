namespace Client.Core.Failures;

/// <summary>
/// Represents an individual error detail reported by an external source
/// (e.g. an API error payload). Encapsulates an error code and message provided
/// by the remote system, immutable by design.
/// </summary>
/// <param name="Code">
/// An optional numeric error code supplied by the remote system.
/// The value may be <see langword="null"/> if the source did not provide a code.
/// </param>
/// <param name="Message">
/// The human-readable error message returned by the external source.
/// </param>
public sealed record ReportedError(int? Code, string Message)
{
    /// <summary>
    /// For sources that send a message with no code; Code is then null.
    /// </summary>
    public ReportedError(string message) : this(null, message) { }
}
