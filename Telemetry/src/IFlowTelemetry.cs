/*
 * Contract for starting named spans, either without a given parent, under an explicit parent
 * context or linked to other activities, each of internal kind by default, and for creating
 * loggers by category.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Telemetry;

public interface IFlowTelemetry
{
    FlowTelemetrySpan StartSpan(string name, ActivityKind kind = ActivityKind.Internal);
    FlowTelemetrySpan StartSpan(string name, ActivityContext parent, ActivityKind kind = ActivityKind.Internal);
    FlowTelemetrySpan StartSpan(string name, IEnumerable<ActivityLink> links, ActivityKind kind = ActivityKind.Internal);
    ILogger CreateLogger(string categoryName);
}
