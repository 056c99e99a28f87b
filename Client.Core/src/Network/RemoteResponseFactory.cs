/*
 * Turns an HttpResponseMessage into a RemoteResponse by reading the body as a stream, building a
 * redirect endpoint from the Location header, mapping the HTTP status into two independent codes,
 * and parsing a trace reference from a header. The finished RemoteResponse receives the response
 * message itself as well as its stream. If any step throws, the message is disposed before the
 * exception is rethrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Client.Core.Network.Endpoints;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

internal static class RemoteResponseFactory {
    
    internal static async Task<RemoteResponse> Create(HttpResponseMessage response, RemoteEndpoint originatingEndpoint, CancellationToken cancellationToken) {
        try {
            var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
            // A Location header yields a copy of the originating endpoint with only its address
            // replaced by the absolute header text; without the header the redirect is null.
            var redirectedEndpoint = response.Headers.Location is {} location
                ? originatingEndpoint with {Address = new EndpointAddress.Absolute(location.ToString())}
                : null;
            return new RemoteResponse(stream, GetRemoteStatusCode(response), ToResponseStatusCode(response),
                response.Headers, redirectedEndpoint, response.Content.Headers,
                ToTraceReference(response), response);
        }
        catch {
            // No RemoteResponse exists yet to own the message, so a failed or cancelled stream
            // read must release it here.
            response.Dispose();
            throw;
        }
    }
    
    /// <summary>
    /// Listed codes map one to one, so 202 maps to Accepted rather than Success; any other 2xx,
    /// such as 204, becomes Success, and every other code becomes Failure.
    /// </summary>
    private static RemoteStatusCode GetRemoteStatusCode(HttpResponseMessage response)
    => response.StatusCode switch {
        HttpStatusCode.OK => RemoteStatusCode.Success,
        HttpStatusCode.UnsupportedMediaType => RemoteStatusCode.UnsupportedMediaType,
        HttpStatusCode.Accepted => RemoteStatusCode.Accepted,
        HttpStatusCode.Forbidden => RemoteStatusCode.Forbidden,
        HttpStatusCode.NotFound => RemoteStatusCode.NotFound,
        HttpStatusCode.Unauthorized => RemoteStatusCode.Unauthorized,
        _ => response.IsSuccessStatusCode ? RemoteStatusCode.Success : RemoteStatusCode.Failure
    };
    
    private const string TraceReferenceHeader = "X-Tracereferenceid";
    
    /// <summary>
    /// Only the first header value is parsed; a missing header or a non-GUID value gives null.
    /// </summary>
    private static Guid? ToTraceReference(HttpResponseMessage response) {
        return response.Headers.TryGetValues(TraceReferenceHeader, out var values)
            ? Guid.TryParse(values.FirstOrDefault(), out var value) ? value : null
            : null;
    }

    /// <summary>
    /// For 200, an X-SUCCESS header (name compared case-insensitively) with any value equal to
    /// "false" gives Errored, so a 200 with "X-SUCCESS: false" is Errored here while
    /// GetRemoteStatusCode still reports Success; other 2xx give Succeeded, and non-2xx give
    /// Failed.
    /// </summary>
    private static ResponseStatusCode ToResponseStatusCode(HttpResponseMessage response)
    => response.StatusCode == HttpStatusCode.OK 
        ? response.Headers.FirstOrNone(x=>x.Key.Equals("X-SUCCESS", StringComparison.OrdinalIgnoreCase))
            .Select(x=>x.Value.Any(value=>value.Equals("false", StringComparison.OrdinalIgnoreCase)) 
                ? ResponseStatusCode.Errored 
                : ResponseStatusCode.Succeeded)
            .Otherwise(()=>ResponseStatusCode.Succeeded)
        : response.IsSuccessStatusCode
            ? ResponseStatusCode.Succeeded
            : ResponseStatusCode.Failed;
}
