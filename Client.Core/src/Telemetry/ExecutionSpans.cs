/*
 * Wraps telemetry spans for preparing and running executions and records, per execution id, the
 * span context an execution was started under. ExecutionSpan tags its span with app, package and
 * execution ids, and StoreExecution saves the span's context in the shared ExecutionSpanStorage.
 * CoreTelemetry reads that storage to link a preparation that continues an earlier execution, and
 * ExecutionTelemetry reads it to give later spans their starter context. Until a context is stored
 * for an execution, or after it is removed, these lookups get the default context.
 */
using System.Diagnostics;
using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using Telemetry;

namespace Client.Core.Telemetry;

/// <summary>
/// The spans of preparing and running executions, over the client's telemetry; each tells the
/// execution and app it belongs to, and ends when disposed or, for a sub-execution, once its
/// execution is stored.
/// </summary>
internal sealed class ExecutionSpan(FlowTelemetrySpan span, ExecutionSpanStorage storage) : IPrepareExecutionSpan, IExecutionSpan, ISubExecutionSpan
{
    /// <summary>
    /// Tag key shared by For and StoreExecution, so both write the same execution attribute.
    /// </summary>
    public const string ExecutionIdTag = "flow.execution.id";

    /// <summary>
    /// Sets app, version, title, package and language attributes; unlike For and StoreExecution it
    /// sets no execution attribute.
    /// </summary>
    public void SetExecutionContext(AppId appId, AppVersion appVersion, string title, ApplicationPackageId packageId, string languageCode)
    {
        span.SetAttribute("flow.library.id", appId.ToString());
        span.SetAttribute("flow.library.version", appVersion.ToString());
        span.SetAttribute("flow.library.title", title);
        span.SetAttribute("flow.library.package.id", packageId.ToString());
        span.SetAttribute("flow.user.language", languageCode);
    }

    /// <summary>
    /// Returns the same instance so Start can tag a new span in one expression; the tag holds the
    /// execution identity rather than an execution id.
    /// </summary>
    public ExecutionSpan For(IExecutionContext context)
    {
        span.SetAttribute("flow.library.id", context.AppId.ToString());
        span.SetAttribute("flow.library.version", context.AppVersion.ToString());
        span.SetAttribute("flow.library.package.id", context.PackageId.ToString());
        span.SetAttribute(ExecutionIdTag, context.ExecutionIdentity.ToString());
        return this;
    }

    public void Fail(Exception ex) => span.Fail(ex);

    public ValueTask StoreExecution(ExecutionId executionId)
    {
        span.SetAttribute(ExecutionIdTag, executionId.ToString());
        // Without a span context nothing is stored, and later lookups for this execution return
        // the default context.
        if (span.Context is { } context)
            storage.Store(executionId, context);
        return ValueTask.CompletedTask;
    }

    /// <summary>
    /// The sub-execution variant also ends the span right after the id and context are stored.
    /// </summary>
    ValueTask ISubExecutionSpan.StoreExecution(ExecutionId executionId)
    {
        var stored = StoreExecution(executionId);
        span.Dispose();
        return stored;
    }

    public void Dispose() => span.Dispose();
}

/// <summary>
/// Spans of preparing an execution; a preparation that continues an earlier execution is linked to
/// that execution's span.
/// </summary>
public sealed class CoreTelemetry(IFlowTelemetry telemetry, ExecutionSpanStorage storage) : ICoreTelemetry
{
    public Microsoft.Extensions.Logging.ILogger Logger { get; } = telemetry.CreateLogger("Client.Core.Execution");

    /// <summary>
    /// Starts a preparation span with no link.
    /// </summary>
    public IPrepareExecutionSpan CreatePrepareExecutionSpan() => new ExecutionSpan(telemetry.StartSpan("PrepareExecution"), storage);

    /// <summary>
    /// Links the new span to the origin execution's stored context; for an origin with nothing
    /// stored, the link points at a default context.
    /// </summary>
    public ValueTask<IPrepareExecutionSpan> CreatePrepareExecutionSpanLinkedTo(ExecutionId originExecutionId) =>
        ValueTask.FromResult<IPrepareExecutionSpan>(new ExecutionSpan(
            telemetry.StartSpan("PrepareExecution", [new ActivityLink(storage.Get(originExecutionId))]), storage));
}

/// <summary>
/// Spans of what happens to a running execution, each under the span the execution was started
/// under.
/// </summary>
public sealed class ExecutionTelemetry(IFlowTelemetry telemetry, ExecutionSpanStorage storage) : IExecutionTelemetry
{
    public Microsoft.Extensions.Logging.ILogger Logger { get; } = telemetry.CreateLogger("ElbeRix.Flow.Engine.Execution");

    /// <summary>
    /// Gives the stored starter context, or the default context when nothing is stored for the
    /// execution.
    /// </summary>
    public ValueTask<ActivityContext> GetExecutionStarterContext(ExecutionId executionId) => ValueTask.FromResult(storage.Get(executionId));

    public ValueTask RemoveExecutionSpan(ExecutionId executionId)
    {
        // After removal, GetExecutionStarterContext and preparation links for this execution get
        // the default context.
        storage.Remove(executionId);
        return ValueTask.CompletedTask;
    }

    public IExecutionSpan CreateStopExecution(IExecutionContext context, ActivityContext parent) => Start("StopExecution", context, parent);

    public IExecutionSpan CreatePauseExecution(IExecutionContext context, ActivityContext parent) => Start("PauseExecution", context, parent);

    public ISubExecutionSpan CreateStartSubExecutionSpan(IExecutionContext context, ActivityContext parent) => Start("StartSubExecution", context, parent);

    /// <summary>
    /// Each span started here is a child of the given parent and is tagged from the execution
    /// context through For.
    /// </summary>
    private ExecutionSpan Start(string name, IExecutionContext context, ActivityContext parent) =>
        new ExecutionSpan(telemetry.StartSpan(name, parent), storage).For(context);
}
