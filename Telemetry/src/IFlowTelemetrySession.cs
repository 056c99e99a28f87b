using Client.Glossary;

namespace Telemetry;

/// <summary>
/// What the spans and logs are stamped with, and who sends them.
/// </summary>
public interface IFlowTelemetrySessionReader
{
    string? OrganizationId { get; }
    string? UserId { get; }
    string? EnvironmentId { get; }
    string? EnvironmentType { get; }
    IFlowTelemetryTraceSender? TraceSender { get; }
}

/// <summary>
/// Fed by the program as the user signs in, picks an environment and signs out.
/// </summary>
public interface IFlowTelemetrySessionWriter
{
    void SetOrganization(OrganizationId? id);
    void SetUser(UserId? id);
    void SetEnvironment(EnvironmentId? id, string? type);
    void SetTraceSender(IFlowTelemetryTraceSender sender);
}

/// <summary>
/// The telemetry session, read by the pipeline and written by the program.
/// </summary>
public interface IFlowTelemetrySession : IFlowTelemetrySessionReader, IFlowTelemetrySessionWriter;
