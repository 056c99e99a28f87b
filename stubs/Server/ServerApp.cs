// Stands in for the workflow server and the sign-in service: the host, bearer checks and the runtime and platform calls.
using System.Security.Claims;
using System.Text.Json.Nodes;

namespace Server;

/// <summary>
/// Builds the server. Settings (arguments <c>--name value</c> or environment variables): <c>port</c> (default
/// 5080, on 127.0.0.1) or <c>urls</c>; <c>data</c>, the data folder (default data/ beside the program);
/// <c>traces</c>, where OTLP trace bodies are kept (default traces/ beside the program); <c>signingKey</c>, the file of the
/// key tokens are signed with (default signing-key.pem beside the program); <c>feed</c>, the folder of the
/// client's update feed (<see cref="UpdateFeed"/>; none by default).
/// </summary>
public static class ServerApp
{
    public const string DefaultAddress = "http://127.0.0.1:5080";

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var port = builder.Configuration["port"];
        builder.WebHost.UseUrls(port is not null ? $"http://127.0.0.1:{port}" : builder.Configuration["urls"] ?? DefaultAddress);
        var app = builder.Build();

        var data = ServerData.Load(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
        var traces = app.Configuration["traces"] ?? Path.Combine(AppContext.BaseDirectory, "traces");
        var tokens = new TokenService(app.Configuration["signingKey"] ?? Path.Combine(AppContext.BaseDirectory, "signing-key.pem"));

        SignInEndpoints.Map(app, data, tokens);
        UpdateFeed.Map(app, app.Configuration["feed"] is { } feed ? Path.Combine(AppContext.BaseDirectory, feed) : null);
        var user = Authorized(app.MapGroup(""), tokens, TokenService.ApiAudience);
        MapCloud(user, data, tokens);
        var execution = new ExecutionEndpoints(data, tokens);
        execution.MapUserCalls(user);
        execution.MapTaskCalls(Authorized(app.MapGroup(""), tokens, TokenService.ExecutionAudience));

        // Bodies are saved as received, protobuf or JSON, without being parsed, so any body gets
        // 200 here, while an OTLP/HTTP receiver answers 400 to one it cannot decode.
        user.MapPost("/v1/traces", async (HttpRequest request) =>
        {
            // Written in a folder of its own and moved in whole, so a reader of the folder never meets a body being written.
            var name = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.otlp";
            var writing = Directory.CreateDirectory(Path.Combine(traces, "writing")).FullName;
            await using (var file = File.Create(Path.Combine(writing, name)))
                await request.Body.CopyToAsync(file);
            File.Move(Path.Combine(writing, name), Path.Combine(traces, name));
            return Results.Ok();
        });
        return app;
    }

    /// <summary>
    /// Calls of the group need a bearer token signed here for the audience, else 401.
    /// </summary>
    private static RouteGroupBuilder Authorized(RouteGroupBuilder group, TokenService tokens, string audience) =>
        group.AddEndpointFilter(async (context, next) =>
        {
            var authorization = context.HttpContext.Request.Headers.Authorization.ToString();
            var identity = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? await tokens.Validate(authorization["Bearer ".Length..].Trim(), audience)
                : null;
            if (identity is null)
                return Results.Unauthorized();
            context.HttpContext.User = new ClaimsPrincipal(identity);
            return await next(context);
        });

    public static string? Claim(HttpContext context, string type) => context.User.FindFirst(type)?.Value;

    public static User? SignedIn(HttpContext context, ServerData data) =>
        Guid.TryParse(Claim(context, "flowaccountid"), out var accountId) ? data.FindUser(accountId) : null;

    /// <summary>
    /// The organisation named by the path or the X-OrgId header when the signed-in user belongs to it.
    /// </summary>
    private static Organization? MemberOrganization(HttpContext context, ServerData data, Guid? organizationId = null)
    {
        organizationId ??= Guid.TryParse(context.Request.Headers["X-OrgId"].ToString(), out var header) ? header : null;
        return SignedIn(context, data) is { } user && organizationId is { } id && user.Organizations.Contains(id)
            ? data.Organizations.FirstOrDefault(organization => organization.Id == id)
            : null;
    }

    private static readonly IResult Forbidden = Results.StatusCode(StatusCodes.Status403Forbidden);

    private static void MapCloud(RouteGroupBuilder group, ServerData data, TokenService tokens)
    {
        group.MapGet("/users/v2", (HttpContext context) => SignedIn(context, data) is not { } user ? Forbidden : Results.Json(new
        {
            organizations = data.Organizations.Where(organization => user.Organizations.Contains(organization.Id))
                .Select(organization => new { organization.Id, organization.Name, organization.Environments }),
        }));

        group.MapGet("/admin/security/api/v3/environment/organization/{organizationId:guid}/id/{environmentId:guid}/client",
            (HttpContext context, Guid organizationId, Guid environmentId) =>
                MemberOrganization(context, data, organizationId) is not { } organization ? Forbidden
                : organization.Environments.All(environment => environment.Id != environmentId) ? Results.NotFound()
                : Results.Json(new { issuedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), environmentKind = "Cloud" }));

        group.MapGet("/admin/security/api/v3/token/organization/{organizationId:guid}/environments/{environmentId:guid}/package/{packageId:guid}",
            (HttpContext context, Guid organizationId, Guid environmentId, Guid packageId) =>
            {
                if (MemberOrganization(context, data, organizationId) is not { } organization)
                    return Forbidden;
                if (organization.Environments.All(environment => environment.Id != environmentId)
                    || data.PackagesOf(organizationId).All(package => (Guid?)package["appPackageId"] != packageId))
                    return Results.NotFound();
                return Results.Text(tokens.Sign(SignInEndpoints.Issuer(context.Request), TokenService.ExecutionAudience, TokenService.AccessTokenLifetime,
                    new Dictionary<string, object>
                    {
                        ["flowAccountId"] = Claim(context, "flowaccountid")!,
                        ["organizationId"] = organizationId.ToString(),
                        ["environmentId"] = environmentId.ToString(),
                        ["packageId"] = packageId.ToString(),
                    }), "text/plain");
            });

        group.MapGet("/apps/v1", (HttpContext context) => MemberOrganization(context, data) is not { } organization ? Forbidden : Results.Json(new
        {
            data = data.PackagesOf(organization.Id).Select(ForClient),
            errors = Array.Empty<object>(),
        }));

        group.MapGet("/apps/v1/appPackages/{packageId:guid}/versions/{packageVersion:guid}/apps/{appId:guid}/versions/{versionId:guid}",
            (HttpContext context, Guid packageId, Guid appId, Guid versionId) =>
                MemberOrganization(context, data) is not { } organization ? Forbidden
                : data.ContentFile(organization.Id, packageId, appId, versionId) is not { } file ? Results.NotFound()
                : Results.File(file, "application/json"));

        group.MapGet("/admin/designer/api/diagnostic/{sessionId:guid}", (HttpContext context, Guid sessionId) =>
            data.Diagnostics.FirstOrDefault(session => session.Id == sessionId) is { } session && MemberOrganization(context, data, session.OrganizationId) is not null
                ? Results.Json(session.Session)
                : Results.NotFound());

        group.MapGet("/users/v1/photo", (HttpContext context) => MemberOrganization(context, data) is not { } organization ? Forbidden
            : Results.File(Path.Combine(data.Folder, organization.Logo), "image/png"));

        group.MapGet("/variables/v1", (HttpContext context, long? since) => MemberOrganization(context, data) is not { } organization ? Forbidden
            : Results.Json(organization.Variables.Where(variable => variable.Timestamp > (since ?? 0))));

        group.MapGet("/admin/organization/api/v1/languages/{organizationId:guid}", (HttpContext context, Guid organizationId) =>
            MemberOrganization(context, data, organizationId) is not { } organization ? Forbidden
            : Results.Json(new { organizationId, languages = organization.Languages }));
    }

    /// <summary>
    /// A package as the client gets it: without the fields only the server reads.
    /// </summary>
    private static JsonObject ForClient(JsonObject package)
    {
        var copy = package.DeepClone().AsObject();
        copy.Remove("organizationId");
        foreach (var app in copy["appVersions"]!.AsArray().OfType<JsonObject>())
            app.Remove("content");
        return copy;
    }
}
