/*
 * Formats each exported span as a one-line summary and writes it to a self-log. A "session" line
 * goes before it whenever the span's context tags differ from the last ones reported. Tags are
 * split by whether their name is in a fixed set of context names: set members go to the session
 * line and all others go to the span line, each with a leading "flow." removed. The last reported
 * context is shared between calls under a lock. Export returns Success once every span has been
 * reported.
 */
using System;
using System.Collections.Frozen;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using OpenTelemetry;

namespace Telemetry;

internal sealed class CompactConsoleTraceExporter : BaseExporter<Activity>
{
    private readonly ITelemetrySelfLog _selfLog;
    private readonly object _gate = new();
    /// <summary>
    /// Empty contexts return before the comparison, so this initial empty value is never matched
    /// and is never stored again.
    /// </summary>
    private string _lastContext = string.Empty;
    internal CompactConsoleTraceExporter(ITelemetrySelfLog? selfLog = null)
    {
        _selfLog = selfLog ?? TelemetrySelfLog.Default;
    }

    public override ExportResult Export(in Batch<Activity> batch)
    {
        foreach (var activity in batch)
        {
            ReportContext(activity);
            _selfLog.Report(Describe(activity));
        }
        return ExportResult.Success;
    }

    private void ReportContext(Activity activity)
    {
        var context = Join(activity, include: true);
        if (context.Length == 0)
            return;
        lock (_gate)
        {
            // The check and the update are done together under the lock, so a context is reported
            // once until a different one replaces it.
            if (_lastContext == context)
                return;
            _lastContext = context;
        }
        _selfLog.Report($"session {context}");
    }

    private static string Describe(Activity activity)
    {
        // At most two decimals with an invariant culture: 12.3456 ms gives "12.35" and 5 ms gives
        // "5".
        var duration = activity.Duration.TotalMilliseconds.ToString("0.##", CultureInfo.InvariantCulture);
        string line = $"{activity.DisplayName} {duration}ms";
        var attributes = Join(activity, include: false);
        if (attributes.Length > 0)
            line += $" {attributes}";
        // A root span shows only its own id, as "[1a2b3c4d]". A child shows its id and then its
        // parent's, as "[1a2b3c4d<5e6f7a8b]".
        line += activity.ParentSpanId == default
            ? $" [{Short(activity.SpanId)}]"
            : $" [{Short(activity.SpanId)}<{Short(activity.ParentSpanId)}]";
        if (activity.Status == ActivityStatusCode.Error)
            line += $" ERROR{(activity.StatusDescription is null ? string.Empty : $": {activity.StatusDescription}")}";
        return line;
    }

    private static readonly FrozenSet<string> ContextTags = new[]
    {
        FlowTelemetryBuilder.OrganizationIdTagName,
        FlowTelemetryBuilder.UserIdTagName,
        FlowTelemetryBuilder.EnvironmentIdTagName,
        FlowTelemetryBuilder.EnvironmentTypeTagName,
        FlowTelemetryBuilder.ExecutionIdTagName,
        FlowTelemetryBuilder.LibraryIdTagName,
        FlowTelemetryBuilder.LibraryVersionTagName,
        FlowTelemetryBuilder.LibraryPackageIdTagName,
        FlowTelemetryBuilder.UserLanguageTagName,
    }.ToFrozenSet(StringComparer.Ordinal);

    /// <summary>
    /// With include true this keeps only context tags, and with false it keeps every other tag.
    /// Pairs keep the activity's tag order.
    /// </summary>
    private static string Join(Activity activity, bool include) =>
        string.Join(" ", activity.TagObjects
            .Where(tag => ContextTags.Contains(tag.Key) == include)
            .Select(tag => $"{Shorten(tag.Key)}={tag.Value}"));

    /// <summary>
    /// "flow.user.id" becomes "user.id". Other keys stay as they are.
    /// </summary>
    private static string Shorten(string key) => key.StartsWith("flow.", StringComparison.Ordinal) ? key[5..] : key;

    /// <summary>
    /// Keeps the first 8 of the 16 hex characters of the span id.
    /// </summary>
    private static string Short(ActivitySpanId id) => id.ToHexString()[..8];
}
