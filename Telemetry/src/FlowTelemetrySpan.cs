/*
 * Wraps an activity that may be absent, so callers handle spans the same way whether or not one
 * was created. With no activity every member does nothing and the ids are default.
 */
using System;
using System.Diagnostics;

namespace Telemetry;

public sealed class FlowTelemetrySpan : IDisposable
{
    internal static FlowTelemetrySpan Create(Activity? activity)
        => activity == null ? EmptyInstance : new(activity);

    private readonly Activity? _activity;

    private static readonly FlowTelemetrySpan EmptyInstance = new();

    private FlowTelemetrySpan(Activity activity)
    {
        _activity = activity;
    }

    private FlowTelemetrySpan()
    {
        _activity = null;
    }

    /// <summary>
    /// Null when there is no activity, whereas SpanId and TraceId fall back to default.
    /// </summary>
    public ActivityContext? Context => _activity?.Context;

    public ActivitySpanId SpanId => _activity?.SpanId ?? default;

    public ActivityTraceId TraceId => _activity?.TraceId ?? default;

    public void Fail(Exception ex)
    {
        // Sets Error status with the exception message, and tags the full type name, such as
        // "System.InvalidOperationException".
        _activity?.SetStatus(ActivityStatusCode.Error, ex.Message);
        _activity?.SetTag("error.type", ex.GetType().FullName);
    }

    public void SetErrorStatus(string description, string errorType)
    {
        _activity?.SetStatus(ActivityStatusCode.Error, description);
        _activity?.SetTag("error.type", errorType);
    }

    public void SetAttribute(string key, string value)
    {
        _activity?.SetTag(key, value);
    }

    /// <summary>
    /// Ends the span. Always dispose exactly once.
    /// </summary>
    public void Dispose()
    {
        // Disposing the activity stops it, which runs the processors' OnEnd and queues the span
        // for export. On the empty instance this does nothing.
        _activity?.Dispose();
    }
}
