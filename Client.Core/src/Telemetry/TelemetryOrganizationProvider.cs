using Telemetry;

namespace Client.Core.Telemetry;

/// <summary>
/// Spans are sent only while a signed-in session names an organization.
/// </summary>
public sealed class TelemetryOrganizationProvider : ITelemetryOrganizationProvider
{
    public bool IsAllowed(string? organizationId) => !string.IsNullOrEmpty(organizationId);
}
