using Client.Core.Login;
using Client.Core.Session;
using ElbeRix.Framework.Util;
using Microsoft.Extensions.Logging;
using Telemetry;

namespace Client.Core.Telemetry;

/// <summary>
/// Stamps the telemetry session with the signed-in organization, user and environment, and gives it
/// a trace sender that uploads for that session with its current token (read from the session storage); ending the session clears the stamps.
/// </summary>
public sealed class SessionTelemetryHandler(IFlowTelemetrySessionReader reader, IFlowTelemetrySessionWriter writer, IFlowTelemetry telemetry,
    ISessionStateStorage sessionStorage) : ISessionTelemetryHandler
{
    private readonly ILogger _logger = telemetry.CreateLogger(nameof(SessionTelemetryHandler));

    public void OnSessionStarted(SessionState session)
    {
        writer.SetOrganization(session.CustomerEnvironment.Organization);
        writer.SetUser(session.TokenState.GetIdOfUser().TryGetValue(out var userId) ? userId : null);
        writer.SetEnvironment(session.CustomerEnvironment.Environment, session.CustomerEnvironment.EnvironmentType);
        writer.SetTraceSender(new SessionTraceSender(session, sessionStorage));
        _logger.LogInformation("Telemetry session started for organization {OrganizationId}", reader.OrganizationId);
    }

    public void OnSessionEnded()
    {
        writer.SetOrganization(null);
        writer.SetUser(null);
        writer.SetEnvironment(null, null);
    }
}
