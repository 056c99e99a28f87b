using System.Text;

namespace Client.Core.Failures;

/// <summary>
/// Renders an exception (and its inner chain) as a compact transient
/// diagnostic — the <c>ExceptionType: Message</c> hops joined with
/// <see cref="Environment.NewLine"/>-arrow separators, e.g.
/// <c>ArgumentException: bad input --> InvalidOperationException</c>.
///
/// <para><b>Transient detail, not reason data.</b> The result is what callers
/// surface via a revised <c>Error</c>'s <c>Detail</c>; it never becomes fields
/// of a <see cref="FailureReason"/> (the architectural framework keeps <c>.NET</c> exception
/// types out of error contracts).</para>
/// </summary>
public static class ExceptionFailureDetailsExtensions
{
    public static string ToFailureDetailsText(this Exception exception)
    {
        var sb = new StringBuilder();
        // Walks the InnerException chain outermost first; each hop after the first starts on a new
        // line prefixed "--> ".
        for (Exception? current = exception; current is not null; current = current.InnerException)
        {
            if (sb.Length > 0)
                sb.Append(Environment.NewLine).Append("--> ");

            // Only the simple type name is written, so namespaces and generic arguments are
            // dropped; an exception with a blank message yields just its type name.
            sb.Append(current.GetType().Name);
            if (!string.IsNullOrWhiteSpace(current.Message))
                sb.Append(": ").Append(current.Message);
        }

        return sb.ToString();
    }
}
