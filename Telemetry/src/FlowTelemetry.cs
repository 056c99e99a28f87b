/*
 * Entry point that starts spans from one activity source, wrapped in FlowTelemetrySpan, and hands
 * out loggers from one factory. Disposing it flushes pending spans and then tears down both the
 * tracer provider and the logger factory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Trace;

namespace Telemetry;

public class FlowTelemetry : IFlowTelemetry, IDisposable
{
    private readonly ActivitySource _activitySource;
    private readonly TracerProvider _tracerProvider;
    private readonly ILoggerFactory _loggerFactory;

    internal FlowTelemetry(
        ActivitySource activitySource,
        ILoggerFactory loggerFactory,
        TracerProvider tracerProvider)
    {
        _activitySource = activitySource;
        _tracerProvider = tracerProvider;
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// StartActivity returns null when nothing listens to the source. Create then hands back the
    /// shared empty span, whose members do nothing.
    /// </summary>
    public FlowTelemetrySpan StartSpan(string name, ActivityKind kind = ActivityKind.Internal)
        => FlowTelemetrySpan.Create(_activitySource.StartActivity(name, kind));

    public FlowTelemetrySpan StartSpan(string name, ActivityContext parent, ActivityKind kind = ActivityKind.Internal)
        => FlowTelemetrySpan.Create(_activitySource.StartActivity(name, kind, parent));

    /// <summary>
    /// No explicit parent context is given here; only the links are attached to the new span.
    /// </summary>
    public FlowTelemetrySpan StartSpan(
        string name,
        IEnumerable<ActivityLink> links,
        ActivityKind kind = ActivityKind.Internal)
        => FlowTelemetrySpan.Create(_activitySource.StartActivity(name, kind, default(ActivityContext), links: links));

    public ILogger CreateLogger(string categoryName) => _loggerFactory.CreateLogger(categoryName);

    public void Dispose()
    {
        // Flush remaining telemetry before disposing
        _tracerProvider.ForceFlush();
        // The flush comes first so that spans still queued in the batch processor are exported
        // before the provider shuts down.
        _tracerProvider.Dispose();
        _loggerFactory.Dispose();
    }
}
