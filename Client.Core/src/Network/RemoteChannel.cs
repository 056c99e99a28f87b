/*
 * Turns endpoint calls into HTTP requests and maps their transport failures onto
 * RemoteCallFailedException. Each public call builds a RemoteRequest and hands it, with either the
 * given identity or one built from the current session, to Send. Send resolves a bearer value for
 * the endpoint's authentication kind, sends once, resends once with a refreshed execution token on
 * a 401, and turns the raw reply into a RemoteResponse. SendOnce builds the message in a local
 * function that it also stores on the message, so handlers in the invoker pipeline can build a
 * fresh copy for another attempt. Replies of any HTTP status are passed on; only failures to get a
 * reply throw.
 */
using System.Net.Http.Headers;
using System.Net.Sockets;
using Client.Core.Authentication;
using Client.Core.Failures;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Exceptions;
using Client.Core.Session;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

/// <summary>
/// Builds each request from its endpoint and identity: the address, the reserved headers and the
/// per-request options the handlers read, then sends it through the invoker. Without an execution
/// token manager the channel serves B2C endpoints only.
/// </summary>
internal sealed class RemoteChannel(
    HttpMessageInvoker invoker,
    IInstallationAddressResolver addressResolver,
    ISessionStateReader sessionStateReader,
    IExecutionTokenManager? executionTokenManager,
    string origin) : IRemoteChannel
{
    /// <summary>
    /// Sends as the given identity instead of the current session; this is the only path that can
    /// use a bootstrap identity.
    /// </summary>
    public Task<RemoteResponse> Get(RemoteEndpoint endpoint, RemoteIdentity identity, CancellationToken cancellationToken) =>
        Send(new RemoteRequest(HttpMethod.Get, endpoint), identity, cancellationToken);

    public Task<RemoteResponse> Get(RemoteEndpoint endpoint, CancellationToken cancellationToken) =>
        Send(new RemoteRequest(HttpMethod.Get, endpoint), CurrentSession(), cancellationToken);

    /// <summary>
    /// Headers default to an empty list so SendOnce can always enumerate them; the body is a writer
    /// delegate, not a buffer, so every attempt writes it anew.
    /// </summary>
    public Task<RemoteResponse> Post(
        RemoteEndpoint endpoint,
        Func<Stream, Task> body,
        MediaTypeHeaderValue? contentType = null,
        IReadOnlyList<KeyValuePair<string, string>>? headers = null,
        CancellationToken cancellationToken = default) =>
        Send(new RemoteRequest(HttpMethod.Post, endpoint)
        {
            Body = body,
            ContentType = contentType,
            AdditionalHeaders = headers ?? [],
        }, CurrentSession(), cancellationToken);

    /// <summary>
    /// Throws RemoteCallFailedException with SessionExpired when no session state exists, so the
    /// session Get and Post never send a request without one.
    /// </summary>
    private RemoteIdentity CurrentSession() =>
        new RemoteIdentity.Session(sessionStateReader.GetState().Otherwise(
            () => throw new RemoteCallFailedException(KnownReasonKind.SessionExpired, "There is no active session.")));

    private async Task<RemoteResponse> Send(RemoteRequest request, RemoteIdentity identity, CancellationToken cancellationToken)
    {
        // Resolving the authorization before sending means an unsupported pair of authentication
        // and identity throws before any network traffic.
        var token = await GetAuthorization(request.Endpoint.Policy.Authentication, identity, cancellationToken);
        var response = await SendOnce(request, identity, token.Value, cancellationToken);
        // A rejected execution token is replaced once by a fresh one and the request resent.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
            && request.Endpoint.Policy.Authentication is EndpointAuthentication.ExecutionToken executionToken
            && identity is RemoteIdentity.Session session)
        {
            // The rejected reply is disposed before the retry so its content is released; only the
            // second reply is returned.
            response.Dispose();
            // Rejected is set by Unwrap, the only source of execution tokens here, and the manager
            // is non-null because GetAuthorization would otherwise have thrown; a second 401 goes
            // to the response factory like any other reply.
            token = Unwrap(await executionTokenManager!.RefreshToken(session.State, executionToken.PackageId, token.Rejected!.Value, cancellationToken));
            response = await SendOnce(request, identity, token.Value, cancellationToken);
        }
        return await RemoteResponseFactory.Create(response, request.Endpoint, cancellationToken);
    }

    private async Task<HttpResponseMessage> SendOnce(RemoteRequest request, RemoteIdentity identity, string authorization, CancellationToken cancellationToken)
    {
        // Builds a complete request from scratch on every call; being stored as the NextAttempt
        // option, it lets a handler get a fresh message for another attempt.
        ValueTask<HttpRequestMessage> Create()
        {
            var message = new HttpRequestMessage(request.Method, addressResolver.Resolve(request.Endpoint.Address, identity));
            // Headers are added without validation, so their values are not parsed here.
            message.Headers.TryAddWithoutValidation(ReservedHeaderNames.Authorization, $"Bearer {authorization}");
            message.Headers.TryAddWithoutValidation(ReservedHeaderNames.Origin, origin);
            // Organization and environment headers are sent only when the identity carries them.
            if (identity.Organization is { } organization)
                message.Headers.TryAddWithoutValidation(ReservedHeaderNames.Organization, organization.ToString());
            if (identity.Environment is { } environment)
                message.Headers.TryAddWithoutValidation(ReservedHeaderNames.Environment, environment.ToString());
            foreach (var (name, value) in request.AdditionalHeaders)
            {
                // A caller header whose name is in the reserved set throws
                // ProgrammerSanityException rather than being sent next to the channel's own
                // value.
                if (ReservedHeaderNames.All.Contains(name))
                    throw new ProgrammerSanityException($"The header '{name}' is set by the channel.");
                message.Headers.TryAddWithoutValidation(name, value);
            }
            if (request.Body is { } body)
            {
                // Content headers exist only once content is set, so the content type is assigned
                // after the body; a content type given without a body is dropped.
                message.Content = new BodyContent(body);
                message.Content.Headers.ContentType = request.ContentType;
            }
            // Policy and identity travel on the message options for the handlers in the invoker
            // pipeline to read.
            message.Options.Set(RemoteRequestOptions.Policy, request.Endpoint.Policy);
            message.Options.Set(RemoteRequestOptions.Identity, identity);
            message.Options.Set(RemoteRequestOptions.NextAttempt, Create);
            return ValueTask.FromResult(message);
        }

        // The request message is disposed when SendOnce returns; the response it produced outlives
        // it and goes back to Send.
        using var message = await Create();
        try
        {
            return await invoker.SendAsync(message, cancellationToken);
        }
        catch (ClientNetworkException exception)
        {
            // Exceptions raised by the client's own network handlers already carry a reason, which
            // is kept.
            throw new RemoteCallFailedException(exception.Reason, exception.Message, exception);
        }
        catch (OperationCanceledException exception) when (cancellationToken.IsCancellationRequested)
        {
            // A cancellation the caller asked for becomes Cancelled; this filtered clause must
            // come before the unfiltered one, or a caller's cancellation would be reported as
            // Timeout.
            throw new RemoteCallFailedException(KnownReasonKind.Cancelled, exception.Message, exception);
        }
        catch (OperationCanceledException exception)
        {
            // Any other cancellation, such as a timeout inside the HTTP stack, is reported as
            // Timeout.
            throw new RemoteCallFailedException(KnownReasonKind.Timeout, exception.Message, exception);
        }
        catch (HttpRequestException exception)
        {
            // Remaining HTTP failures are classified by ToReason.
            throw new RemoteCallFailedException(ToReason(exception), exception.Message, exception);
        }
    }

    /// <summary>
    /// Maps the HTTP error kind to a reason; for example ConnectionError with an inner
    /// SocketException gives ServerUnreachable, the same error without one gives
    /// ConnectionInterrupted, and unlisted kinds fall back to ServerError. The guarded
    /// ConnectionError arm has to stay above the general one.
    /// </summary>
    private static KnownReasonKind ToReason(HttpRequestException exception) => exception.HttpRequestError switch
    {
        HttpRequestError.NameResolutionError => KnownReasonKind.HostNotFound,
        HttpRequestError.SecureConnectionError => KnownReasonKind.SecureConnectionFailed,
        HttpRequestError.ConnectionError when exception.InnerException is SocketException => KnownReasonKind.ServerUnreachable,
        HttpRequestError.ResponseEnded or HttpRequestError.ConnectionError => KnownReasonKind.ConnectionInterrupted,
        _ => KnownReasonKind.ServerError,
    };

    /// <summary>
    /// Picks the bearer value by authentication kind and identity: B2C uses the bootstrap access
    /// token or the session's token state, with nothing to report on rejection; an execution token
    /// needs a session identity and a token manager; any other pair, such as an execution token
    /// with a bootstrap identity, throws ProgrammerSanityException.
    /// </summary>
    private async Task<Authorization> GetAuthorization(EndpointAuthentication authentication, RemoteIdentity identity, CancellationToken cancellationToken) =>
        (authentication, identity) switch
        {
            (EndpointAuthentication.B2C, RemoteIdentity.Bootstrap bootstrap) => new(bootstrap.AccessToken.Value, null),
            (EndpointAuthentication.B2C, RemoteIdentity.Session session) => new(session.State.TokenState.AccessToken.Value, null),
            (EndpointAuthentication.ExecutionToken token, RemoteIdentity.Session session) when executionTokenManager is not null =>
                Unwrap(await executionTokenManager.GetToken(session.State, token.PackageId, cancellationToken)),
            _ => throw new ProgrammerSanityException($"The channel cannot authorize {authentication} for {identity.GetType().Name}."),
        };

    /// <summary>
    /// On success it keeps the versioned token itself so a 401 can report exactly which token was
    /// rejected; a failure throws RemoteCallFailedException, a session change counting as
    /// Cancelled, unauthorized or unsupported environment as AccessDenied, and any unlisted error
    /// as SessionExpired.
    /// </summary>
    private static Authorization Unwrap(Result<VersionedExecutionToken, ExecutionTokenAcquisitionError> result) =>
        result.TryGetSuccessOrFailure(out var token, out var error)
            ? new(token.Token.Value, token)
            : throw new RemoteCallFailedException(error switch
            {
                ExecutionTokenAcquisitionError.SessionChanged => KnownReasonKind.Cancelled,
                ExecutionTokenAcquisitionError.ServiceUnavailable => KnownReasonKind.ServiceUnavailable,
                ExecutionTokenAcquisitionError.Timeout => KnownReasonKind.Timeout,
                ExecutionTokenAcquisitionError.Malformed => KnownReasonKind.InvalidResponse,
                ExecutionTokenAcquisitionError.Unauthorized or ExecutionTokenAcquisitionError.EnvironmentUnsupported => KnownReasonKind.AccessDenied,
                _ => KnownReasonKind.SessionExpired,
            }, $"No execution token: {error}.");

    /// <summary>
    /// Writes the body while the request is sent, so nothing is buffered and a retry writes it again.
    /// </summary>
    private sealed class BodyContent(Func<Stream, Task> body) : HttpContent
    {
        /// <summary>
        /// Runs the caller's writer straight into the transport stream each time the content is
        /// serialized.
        /// </summary>
        protected override Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext? context) => body(stream);

        /// <summary>
        /// Reporting no known length means no length is sent up front and the body is framed
        /// without it, e.g. chunked under HTTP/1.1.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = 0;
            return false;
        }
    }

    /// <summary>
    /// The bearer value and, for an execution token, the token to report when it is rejected.
    /// </summary>
    private readonly record struct Authorization(string Value, VersionedExecutionToken? Rejected);
}
