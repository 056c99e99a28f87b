/*
 * Mutable holder of the session's identifiers and of the current trace sender. Processors and
 * exporters read these values at the moment they run. Setters store ids as hyphenated strings, and
 * passing null clears the value.
 */
using System;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Telemetry;

public sealed class FlowTelemetrySession : IFlowTelemetrySession, IFlowTelemetrySessionReader, IFlowTelemetrySessionWriter
{
    public string? OrganizationId { get; private set; }
    public string? UserId { get; private set; }
    public string? EnvironmentId { get; private set; }
    public string? EnvironmentType { get; private set; }
    public IFlowTelemetryTraceSender? TraceSender { get; private set; }

    public void SetOrganization(OrganizationId? id) => OrganizationId = id?.Value.ToHyphenatedString();

    public void SetUser(UserId? id) => UserId = id?.Value.ToHyphenatedString();

    public void SetEnvironment(EnvironmentId? id, string? type)
    {
        // Id and type are set together. If either is missing both are cleared, so a type never
        // exists without an id. "Production" is stored as "production".
        if (id is { } environmentId && type is not null)
        {
            EnvironmentId = environmentId.Value.ToHyphenatedString();
            EnvironmentType = type.ToLowerInvariant();
        }
        else
        {
            EnvironmentId = null;
            EnvironmentType = null;
        }
    }

    public void SetTraceSender(IFlowTelemetryTraceSender sender)
    {
        // Setting the same sender again does nothing, so a sender in use is never disposed by this
        // call.
        if (ReferenceEquals(TraceSender, sender)) return;
        var previous = TraceSender;
        // The new sender is stored before the previous one is disposed, if the previous one is
        // disposable.
        TraceSender = sender;
        (previous as IDisposable)?.Dispose();
    }
}
