/*
 * Builds the remote endpoints for cloud calls: environments and their additional information,
 * execution tokens per package, app package lists by language, library items by package, id and
 * version, diagnostic session data, the organization photo, variables since a given time,
 * organization languages and telemetry traces.
 */
using Client.Glossary;

namespace Client.Core.Network.Endpoints;

public interface ICloudRequests
{
    RemoteEndpoint GetEnvironments();
    RemoteEndpoint GetAdditionalEnvironmentInformation(OrganizationId organizationId, EnvironmentId environmentId);
    RemoteEndpoint GetExecutionToken(OrganizationId organizationId, EnvironmentId environmentId, ApplicationPackageId packageId);
    RemoteEndpoint ListAppPackages(string language);
    RemoteEndpoint GetLibraryItem(ApplicationPackageId packageId, LibraryItemId id, LibraryItemVersion version);
    RemoteEndpoint DiagnosticSessionData(DiagnosticSessionId sessionId);
    RemoteEndpoint GetOrganizationPhoto();
    RemoteEndpoint GetVariables(DateTimeOffset since);
    RemoteEndpoint GetOrganizationLanguages(OrganizationId organizationId);
    RemoteEndpoint TelemetryTraces();
}
