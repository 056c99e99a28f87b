// Stands in for the workflow server and the sign-in service: OpenID Connect sign-in of the users in data/users.json.
using System.Net;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;

namespace Server;

/// <summary>
/// Discovery, keys, the sign-in form and the token endpoint under <see cref="Path"/> of the server, so the
/// authority is the platform base address followed by that path.
/// </summary>
public static class SignInEndpoints
{
    public const string Path = "/identity";

    private static readonly string[] FormFields = ["client_id", "redirect_uri", "response_type", "scope", "state", "nonce", "code_challenge", "code_challenge_method"];

    public static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}{Path}";

    public static void Map(WebApplication app, ServerData data, TokenService tokens)
    {
        var group = app.MapGroup(Path);

        group.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var issuer = Issuer(request);
            return Results.Json(new Dictionary<string, object>
            {
                ["issuer"] = issuer,
                ["authorization_endpoint"] = $"{issuer}/authorize",
                ["token_endpoint"] = $"{issuer}/token",
                ["jwks_uri"] = $"{issuer}/jwks",
                ["response_types_supported"] = new[] { "code" },
                ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["code_challenge_methods_supported"] = new[] { "S256" },
                ["scopes_supported"] = new[] { "openid", "profile", "email", "offline_access" },
                ["token_endpoint_auth_methods_supported"] = new[] { "none" },
            });
        });

        group.MapGet("/jwks", () => Results.Json(new { keys = new[] { tokens.PublicKey } }));

        group.MapGet("/authorize", (HttpRequest request) =>
            Form(FormFields.ToDictionary(field => field, field => (string?)request.Query[field]), null));

        group.MapPost("/authorize", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var fields = FormFields.ToDictionary(field => field, field => (string?)form[field]);
            if (data.FindUser(form["username"].ToString(), form["password"].ToString()) is not { } user)
                return Form(fields, "The user name or password is wrong.");
            var code = tokens.IssueCode(new Grant(user, fields["client_id"] ?? "", fields["nonce"]), fields["redirect_uri"] ?? "", fields["code_challenge"]);
            return Results.Redirect(QueryHelpers.AddQueryString(fields["redirect_uri"] ?? "", new Dictionary<string, string?> { ["code"] = code, ["state"] = fields["state"] }));
        });

        group.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            // A grant_type other than these two, or none at all, gets invalid_grant below, where
            // OAuth 2.0 gives unsupported_grant_type for that case.
            var grant = form["grant_type"].ToString() switch
            {
                "authorization_code" => tokens.RedeemCode(form["code"], form["code_verifier"], form["redirect_uri"]),
                "refresh_token" => tokens.Refresh(form["refresh_token"]),
                _ => null,
            };
            if (grant is null)
                return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);
            var issuer = Issuer(request);
            var idClaims = new Dictionary<string, object>
            {
                ["sub"] = grant.User.AccountId.ToString(),
                ["name"] = grant.User.Name,
                ["invitationEmail"] = grant.User.Email,
                ["extension_FlowAccountId"] = grant.User.AccountId.ToString(),
            };
            if (grant.Nonce is { Length: > 0 } nonce)
                idClaims["nonce"] = nonce;
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = AccessToken(tokens, issuer, grant.User, TokenService.ApiAudience),
                ["token_type"] = "Bearer",
                ["expires_in"] = (int)TokenService.AccessTokenLifetime.TotalSeconds,
                ["id_token"] = tokens.Sign(issuer, grant.ClientId, TokenService.AccessTokenLifetime, idClaims),
                ["refresh_token"] = tokens.IssueRefreshToken(grant),
                ["scope"] = "openid profile email offline_access",
            });
        });
    }

    public static string AccessToken(TokenService tokens, string issuer, User user, string audience) =>
        tokens.Sign(issuer, audience, TokenService.AccessTokenLifetime, new Dictionary<string, object>
        {
            ["sub"] = user.AccountId.ToString(),
            ["flowaccountid"] = user.AccountId.ToString(),
            ["name"] = user.Name,
            ["email"] = user.Email,
        });

    /// <summary>
    /// The sign-in page: user name and password, the request's own fields carried along hidden.
    /// </summary>
    private static IResult Form(IReadOnlyDictionary<string, string?> fields, string? error)
    {
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in</title></head><body>");
        html.Append("<h1>Sign in</h1>");
        if (error is not null)
            html.Append($"<p role=\"alert\">{WebUtility.HtmlEncode(error)}</p>");
        html.Append($"<form method=\"post\" action=\"{Path}/authorize\">");
        foreach (var (name, value) in fields.Where(field => field.Value is not null))
            html.Append($"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(value)}\">");
        html.Append("<p><label>User name <input name=\"username\" autofocus></label></p>");
        html.Append("<p><label>Password <input name=\"password\" type=\"password\"></label></p>");
        html.Append("<p><button type=\"submit\">Sign in</button></p></form></body></html>");
        return Results.Content(html.ToString(), "text/html; charset=utf-8");
    }
}
