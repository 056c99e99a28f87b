/*
 * Each upload is built and sent as one POST to the telemetry traces endpoint of the session's
 * installation, and the HTTP outcome is mapped to a delivery result. Send reduces that result to
 * true only when it is Delivered.
 */
using System.Net;
using System.Net.Http.Headers;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using ElbeRix.Framework.Util;
using Telemetry;

namespace Client.Core.Telemetry;

/// <summary>
/// Posts trace payloads to the telemetry host of the session's installation with the session's
/// access token and organization headers, as the session storage holds them at each upload (the token renewed
/// since the start included); the session it was made with while the storage holds none.
/// </summary>
public sealed class SessionTraceSender(SessionState startedSession, ISessionStateStorage sessionStorage, HttpMessageInvoker? invoker = null) : IFlowTelemetryTraceSender, ITraceUploader
{
    /// <summary>
    /// One client is shared by every sender constructed without an invoker.
    /// </summary>
    private static readonly HttpClient SharedClient = new();
    private readonly HttpMessageInvoker _invoker = invoker ?? SharedClient;

    public async ValueTask<bool> Send(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken) =>
        await Upload(payload, contentType, cancellationToken) == TraceDeliveryResult.Delivered;

    public async ValueTask<TraceDeliveryResult> Upload(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken)
    {
        var session = (await sessionStorage.Read()).Otherwise(startedSession);
        var address = new InstallationAddressResolver().Resolve(new CloudRequests().TelemetryTraces().Address, new RemoteIdentity.Session(session));
        using var request = new HttpRequestMessage(HttpMethod.Post, address) { Content = new ReadOnlyMemoryContent(payload) };
        // An unparsable content type throws here, before the try, so the caller gets that
        // exception rather than a result.
        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.TokenState.AccessToken.Value);
        // TryAddWithoutValidation skips the header's format check.
        request.Headers.TryAddWithoutValidation(ReservedHeaderNames.Organization, session.CustomerEnvironment.Organization.ToString());
        request.Headers.TryAddWithoutValidation(ReservedHeaderNames.Environment, session.CustomerEnvironment.Environment.ToString());
        try
        {
            using var response = await _invoker.SendAsync(request, cancellationToken);
            // The success check runs first, so any 2xx is Delivered. 408, 429 and every status
            // from 500 up are RejectedTemporarily, and all others, 3xx and 4xx such as 400 or 401,
            // are RejectedPermanently.
            return response.StatusCode switch
            {
                _ when response.IsSuccessStatusCode => TraceDeliveryResult.Delivered,
                HttpStatusCode.RequestTimeout or HttpStatusCode.TooManyRequests or >= HttpStatusCode.InternalServerError => TraceDeliveryResult.RejectedTemporarily,
                _ => TraceDeliveryResult.RejectedPermanently,
            };
        }
        catch (HttpRequestException)
        {
            // Only HttpRequestException becomes Unreachable; cancellation and other exceptions
            // propagate to the caller.
            return TraceDeliveryResult.Unreachable;
        }
    }
}
