namespace Telemetry;

/// <summary>
/// Decides whether the spans of an organization may be sent at all.
/// </summary>
public interface ITelemetryOrganizationProvider
{
    bool IsAllowed(string? organizationId);
}
