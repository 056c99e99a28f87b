// Stands in for the workflow server and the sign-in service: the environment runtime (blobs, connector tasks, token exchange).
using System.Collections.Concurrent;
using System.Text.Json;
using Engine.Parser;
using Microsoft.Extensions.Primitives;

namespace Server;

/// <summary>
/// Blobs and finished task results are kept in memory. A task marked <c>later</c> answers 202 and is done on
/// the second poll; a connector answers 415 with <c>Allow</c> for a flowdata version it does not read; one
/// with basic sign-in wants the user's encrypted credentials and answers <c>X-Code</c> until it has them, one with
/// OAuth sign-in a connector token of the token exchange.
/// </summary>
public sealed class ExecutionEndpoints(ServerData data, TokenService tokens)
{
    private static readonly TimeSpan BlobLifetime = TimeSpan.FromDays(1);

    private readonly ConnectorOperations _operations = new(data);
    private readonly ConcurrentDictionary<(Guid Connector, Guid Blob), byte[]> _blobs = new();
    private readonly ConcurrentDictionary<Guid, Execution> _executions = new();

    private sealed class Execution(byte[] body, string contentType, int pendingPolls)
    {
        public byte[] Body { get; } = body;
        public string ContentType { get; } = contentType;
        public int PendingPolls = pendingPolls;
    }

    public void MapUserCalls(RouteGroupBuilder group)
    {
        group.MapPost("/execution/v1/connectors/{connectorId:guid}/blobs/{blobId:guid}", async (HttpRequest request, Guid connectorId, Guid blobId) =>
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            _blobs[(connectorId, blobId)] = buffer.ToArray();
            return Results.Json(new { blobId, expirationDate = DateTimeOffset.UtcNow.Add(BlobLifetime) });
        });

        group.MapGet("/execution/v1/connectors/{connectorId:guid}/blobs/{blobId:guid}", (Guid connectorId, Guid blobId) =>
            _blobs.TryGetValue((connectorId, blobId), out var bytes) ? Results.Bytes(bytes, "application/octet-stream") : Results.NotFound());

        group.MapPost("/execution/v1/tokenExchange", async (HttpContext context) =>
        {
            var body = await JsonDocument.ParseAsync(context.Request.Body);
            return ConnectorTokens(context, tokens.RedeemCode(Text(body, "code"), Text(body, "verifier"), Text(body, "redirectUri")));
        });

        group.MapPost("/execution/v1/tokenRefresh", async (HttpContext context) =>
        {
            var body = await JsonDocument.ParseAsync(context.Request.Body);
            return ConnectorTokens(context, tokens.Refresh(Text(body, "refreshToken")));
        });
    }

    public void MapTaskCalls(RouteGroupBuilder group)
    {
        group.MapPost("/execution/v2/appPackages/{packageId:guid}/apps/{appId:guid}/versions/{versionId:guid}/machineSteps/{taskId:guid}/userexecution",
            (HttpContext context, Guid packageId, Guid taskId) => RunTask(context, packageId, taskId));

        group.MapGet("/execution/v1/appPackages/{packageId:guid}/apps/{appId:guid}/machineSteps/{taskId:guid}/executionStatuses/{executionId:guid}/userExecution",
            (HttpContext context, Guid packageId, Guid executionId) =>
            {
                if (ServerApp.Claim(context, "packageId") != packageId.ToString() || !_executions.TryGetValue(executionId, out var execution))
                    return Results.NotFound();
                return Interlocked.Decrement(ref execution.PendingPolls) >= 0
                    ? Results.StatusCode(StatusCodes.Status202Accepted)
                    : Results.Bytes(execution.Body, execution.ContentType);
            });
    }

    private async Task<IResult> RunTask(HttpContext context, Guid packageId, Guid taskId)
    {
        if (ServerApp.Claim(context, "packageId") != packageId.ToString())
            return Results.Unauthorized();
        if (data.FindTask(taskId) is not ({ } connector, { } task))
            return Error(StatusCodes.Status404NotFound, $"There is no connector task {taskId}.");

        // The flowdata version is the content type's; one the connector does not read gets 415 and what it reads.
        if (!VersionParser.Instance.TryParse(context.Request.ContentType, out var parsed) || parsed is not { } version
            || !connector.FlowdataVersions.Contains((int)version))
        {
            context.Response.Headers.Allow = new StringValues(connector.FlowdataVersions.Select(allowed => $"{FlowData.MediaType};version={allowed}").ToArray());
            return Results.StatusCode(StatusCodes.Status415UnsupportedMediaType);
        }

        using var body = await JsonDocument.ParseAsync(context.Request.Body);
        User? signedIn = null;
        if (connector.SignIn == "basic" && !TryBasicSignIn(context, connector, body, out signedIn))
            return Results.Json(new Dictionary<string, object>
            {
                ["$type"] = "BasicInteractive",
                ["timestamp"] = connector.Timestamp,
                ["externalSystemDisplayName"] = connector.Name,
                ["prefillLoginHint"] = false,
                ["userName"] = "",
                ["authenticationNeeded"] = true,
                ["publicEncryptionKey"] = tokens.PublicEncryptionKey,
            }, statusCode: StatusCodes.Status403Forbidden);
        if (connector.SignIn == "oauth" && (signedIn = await OAuthSignIn(context, body)) is null)
            return Results.Json(new Dictionary<string, object>
            {
                ["$type"] = "OAuth",
                ["timestamp"] = connector.Timestamp,
                ["externalSystemDisplayName"] = connector.Name,
                ["prefillLoginHint"] = false,
                ["authority"] = SignInEndpoints.Issuer(context.Request),
                ["clientId"] = connector.Name,
                ["scopes"] = "openid profile",
                ["extraQueryParameters"] = new Dictionary<string, string>(),
                ["privateSession"] = false,
                ["pkce"] = true,
            }, statusCode: StatusCodes.Status403Forbidden);

        Dictionary<string, object?> results;
        try
        {
            var arguments = FlowData.Read(version, System.Text.Encoding.UTF8.GetBytes(body.RootElement.GetProperty("parameters").GetRawText()));
            results = _operations.Run(task.Operation, arguments, signedIn);
        }
        catch (ConnectorFailure failure)
        {
            return Error(StatusCodes.Status400BadRequest, failure.Message);
        }

        var (bytes, resultType) = await FlowData.Write(version, results);
        if (context.Request.Headers["X-Trace"] == "true")
            context.Response.Headers["X-Tracereferenceid"] = Trace(connector, task).ToString();
        if (!Guid.TryParse(context.Request.Headers["X-Machine-Execution-Id"], out var executionId))
            executionId = Guid.NewGuid();
        _executions[executionId] = new Execution(bytes, resultType, task.Later ? 1 : 0);
        if (!task.Later)
            return Results.Bytes(bytes, resultType);
        var location = $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}/execution/v1/appPackages/{packageId}/apps/{context.Request.RouteValues["appId"]}/machineSteps/{taskId}/executionStatuses/{executionId}/userExecution";
        return Results.Accepted(location);
    }

    /// <summary>
    /// The user named by <c>connectorAuthorization</c>: base64 of "user:password", encrypted with the
    /// server's public encryption key. None or wrong ones (also ones encrypted with the key of an earlier start)
    /// answer X-Code sign-in needed, so the user is asked again.
    /// </summary>
    private bool TryBasicSignIn(HttpContext context, Connector connector, JsonDocument body, out User? user)
    {
        user = null;
        var authorization = Text(body, "connectorAuthorization");
        context.Response.Headers["X-Code"] = "RequiresUserAuthenticationInteraction";
        try
        {
            var credentials = authorization is null ? null : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(tokens.Decrypt(authorization))).Split(':', 2);
            user = credentials is [var name, var password] ? data.FindUser(name, password) : null;
        }
        catch (FormatException) { }
        catch (System.Security.Cryptography.CryptographicException) { }
        if (user is not null)
            context.Response.Headers.Remove("X-Code");
        return user is not null;
    }

    /// <summary>
    /// The user named by <c>connectorAuthorization</c>: a connector token of the token exchange (the code of the
    /// sign-in form the OAuth contract points at). None or an invalid one answers X-Code sign-in needed.
    /// </summary>
    private async Task<User?> OAuthSignIn(HttpContext context, JsonDocument body)
    {
        var identity = Text(body, "connectorAuthorization") is { } token ? await tokens.Validate(token, TokenService.ConnectorAudience) : null;
        var user = Guid.TryParse(identity?.FindFirst("flowaccountid")?.Value, out var accountId) ? data.FindUser(accountId) : null;
        if (user is null)
            context.Response.Headers["X-Code"] = "RequiresUserAuthenticationInteraction";
        return user;
    }

    /// <summary>
    /// Keeps a trace of the call as a blob of the connector and gives its id.
    /// </summary>
    private Guid Trace(Connector connector, ConnectorTask task)
    {
        var id = Guid.NewGuid();
        _blobs[(connector.ConnectorId, id)] = JsonSerializer.SerializeToUtf8Bytes(new
        {
            calls = Array.Empty<object>(),
            logs = new[] { new { timeLogged = DateTimeOffset.UtcNow, message = $"{connector.Name}: {task.Name} ran {task.Operation}." } },
        });
        return id;
    }

    private IResult ConnectorTokens(HttpContext context, Grant? grant)
    {
        if (grant is null)
            return Error(StatusCodes.Status400BadRequest, "The code or refresh token is not valid.");
        var now = DateTimeOffset.UtcNow;
        return Results.Json(new
        {
            accessToken = SignInEndpoints.AccessToken(tokens, SignInEndpoints.Issuer(context.Request), grant.User, TokenService.ConnectorAudience),
            accessTokenExpiresAt = now.Add(TokenService.AccessTokenLifetime),
            refreshToken = tokens.IssueRefreshToken(grant),
            refreshTokenExpiresAt = now.Add(TokenService.RefreshTokenLifetime),
        });
    }

    private static string? Text(JsonDocument document, string name) =>
        document.RootElement.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

    private static IResult Error(int status, string message) =>
        Results.Json(new { errors = new[] { new { code = status, message } } }, statusCode: status);
}
