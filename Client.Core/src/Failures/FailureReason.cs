using System.Text;

namespace Client.Core.Failures;

/// <summary>
/// The closed polymorphic set of failure reasons — the <i>error identity</i> that
/// pairs with the open, per-boundary failure <i>kind</i> (e.g.
/// <c>ClientFailureKind</c>) in a <c>Variance&lt;TSuccess, TError&gt;</c>.
///
/// <para><b>Why polymorphism.</b> Each case is a distinct
/// <see cref="FailureReason"/> type — <c>Known</c>, <c>ConnectorReported</c>,
/// <c>ServerReported</c>, <c>AppDesignFailed</c>, … — so callers branch with
/// ordinary C# type patterns. The set is closed: only the nested cases can
/// derive from <see cref="FailureReason"/>.</para>
///
/// <para>Every case is a positional <see langword="record"/>: value equality and
/// a <c>Deconstruct</c> for pattern matching / destructuring.</para>
/// </summary>
public abstract record FailureReason
{
    /// <summary>
    /// A private constructor means only the nested records can derive, which keeps the set of cases
    /// closed.
    /// </summary>
    private FailureReason()
    {
    }

    /// <summary>A business rule rejected the request — a known, expected outcome.</summary>
    public sealed record Known(KnownReasonKind Kind) : FailureReason;

    /// <summary>The connector itself reported errors.</summary>
    public sealed record ConnectorReported(IReadOnlyList<ReportedError> Errors) : FailureReason
    {
        /// <summary>
        /// Replaces the compiler-generated member text so ToString shows the error list's items,
        /// e.g. "ConnectorReported { Errors = [ReportedError { Code = 5, Message = x }] }", rather
        /// than the list's type name.
        /// </summary>
        protected override bool PrintMembers(StringBuilder builder) => FormatErrors(builder, Errors);
    }

    /// <summary>The server reported errors.</summary>
    public sealed record ServerReported(IReadOnlyList<ReportedError> Errors) : FailureReason
    {
        protected override bool PrintMembers(StringBuilder builder) => FormatErrors(builder, Errors);
    }

    /// <summary>App-design specification failed.</summary>
    public sealed record AppDesignFailed(string Description) : FailureReason;

    /// <summary>App-design assertion failed.</summary>
    public sealed record AssertionFailed(string Message) : FailureReason;

    /// <summary>An unexpected internal failure (wraps the underlying exception).</summary>
    public sealed record Unexpected(Exception Exception) : FailureReason;

    public sealed record Unrecognized(string StoredKind, string Message) : FailureReason;

    protected static bool FormatErrors(
        StringBuilder builder,
        IReadOnlyList<ReportedError> errors)
    {
        // An empty list prints "Errors = []"; each item is rendered by its own record ToString.
        builder.Append($"Errors = [{string.Join(", ", errors)}]");
        // Returning true tells the record's ToString that members were written, so it adds a space
        // before the closing brace.
        return true;
    }
}
