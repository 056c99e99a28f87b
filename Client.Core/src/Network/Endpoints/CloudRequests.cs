/*
 * Builds RemoteEndpoint descriptors, one method per remote operation, each pairing a relative path
 * under the Runtime, Platform or Telemetry address with either the FailFast or the Standard
 * policy. Identifiers and query values are written into the path through string interpolation, so
 * their string forms decide the final URL. Nothing here sends a request; callers pass the returned
 * endpoint on to whatever performs the call.
 */
using System;
using System.Text.Encodings.Web;

using Client.Glossary;

namespace Client.Core.Network.Endpoints;

public sealed class CloudRequests : ICloudRequests
{
    public RemoteEndpoint GetEnvironments() =>
        new(new EndpointAddress.Runtime("/users/v2"), EndpointPolicy.FailFast);

    public RemoteEndpoint GetAdditionalEnvironmentInformation(OrganizationId organizationId, EnvironmentId environmentId) =>
        new(new EndpointAddress.Platform($"/admin/security/api/v3/environment/organization/{organizationId}/id/{environmentId}/client"), EndpointPolicy.FailFast);

    /// <summary>
    /// Unlike the lookups around it, the token request uses the Standard policy rather than
    /// FailFast.
    /// </summary>
    public RemoteEndpoint GetExecutionToken(OrganizationId organizationId, EnvironmentId environmentId, ApplicationPackageId packageId) =>
        new(new EndpointAddress.Platform($"/admin/security/api/v3/token/organization/{organizationId}/environments/{environmentId}/package/{packageId}"), EndpointPolicy.Standard);

    public RemoteEndpoint ListAppPackages(string language) =>
        new(new EndpointAddress.Runtime($"/apps/v1?language={language}"), EndpointPolicy.FailFast);

    public RemoteEndpoint GetLibraryItem(ApplicationPackageId packageId, LibraryItemId id, LibraryItemVersion version) =>
        new(new EndpointAddress.Runtime($"/apps/v1/appPackages/{packageId}/versions/00000000-0000-0000-0000-000000000000/apps/{id}/versions/{version}"), EndpointPolicy.Standard);

    public RemoteEndpoint DiagnosticSessionData(DiagnosticSessionId sessionId) =>
        new(new EndpointAddress.Platform($"/admin/designer/api/diagnostic/{sessionId}"), EndpointPolicy.Standard);

    public RemoteEndpoint GetOrganizationPhoto() =>
        new(new EndpointAddress.Runtime("/users/v1/photo"), EndpointPolicy.FailFast);

    /// <summary>
    /// Only whole seconds since the Unix epoch are sent, so offsets of 12:00:00.900 and 12:00:00
    /// produce the same since value.
    /// </summary>
    public RemoteEndpoint GetVariables(DateTimeOffset since) =>
        new(new EndpointAddress.Runtime($"/variables/v1/?since={since.ToUnixTimeSeconds()}"), EndpointPolicy.FailFast);

    public RemoteEndpoint GetOrganizationLanguages(OrganizationId organizationId) =>
        new(new EndpointAddress.Platform($"/admin/organization/api/v1/languages/{organizationId}"), EndpointPolicy.FailFast);

    public RemoteEndpoint TelemetryTraces() =>
        new(new EndpointAddress.Telemetry("/v1/traces"), EndpointPolicy.FailFast);
}
