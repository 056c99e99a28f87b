using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.Tokens;

namespace Client.Core.Tests;

/// <summary>
/// The server stand-in started on a free loopback port, the client's base address pointed at it; signs users in
/// through its form and token endpoint and gives Client.Core's remote channels for their sessions.
/// </summary>
public sealed class LocalServer : IAsyncLifetime
{
    public const string Ann = "ann@example.org";
    public const string RedirectUri = "http://127.0.0.1/callback";
    public static readonly OrganizationId Northwind = new(Guid.Parse("10000000-0000-4000-8000-000000000001"));
    public static readonly EnvironmentId NorthwindProd = new(Guid.Parse("20000000-0000-4000-8000-000000000003"));
    public static readonly ApplicationPackageId FieldService = new(Guid.Parse("40000000-0000-4000-8000-000000000001"));

    private WebApplication _app = null!;
    private readonly HttpClient _browser = new(new SocketsHttpHandler { AllowAutoRedirect = false });

    public async Task InitializeAsync()
    {
        _app = Server.ServerApp.Create(["--urls", "http://127.0.0.1:0", "--traces", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))]);
        await _app.StartAsync();
        _browser.BaseAddress = new Uri(_app.Urls.First());
    }

    /// <summary>
    /// Points the client's base addresses here (tests of the same collection may have pointed them elsewhere).
    /// </summary>
    public void PointClientHere() => Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, _browser.BaseAddress!.ToString());

    public async Task DisposeAsync()
    {
        Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, null);
        await _app.DisposeAsync();
    }

    /// <summary>
    /// Posts the sign-in form as a browser would and gives the code from the redirect.
    /// </summary>
    public async Task<string> Authorize(string user, string verifier)
    {
        using var response = await _browser.PostAsync("/identity/authorize", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = "desktop", ["redirect_uri"] = RedirectUri, ["response_type"] = "code", ["state"] = "s1",
            ["code_challenge"] = Base64UrlEncoder.Encode(SHA256.HashData(System.Text.Encoding.ASCII.GetBytes(verifier))),
            ["code_challenge_method"] = "S256", ["username"] = user, ["password"] = "flow",
        }));
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return System.Web.HttpUtility.ParseQueryString(response.Headers.Location!.Query)["code"]!;
    }

    public async Task<SessionState> SignIn(string user = Ann)
    {
        var code = await Authorize(user, "verifier-of-the-test-sign-in-0123456789");
        using var response = await _browser.PostAsync("/identity/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code", ["code"] = code, ["redirect_uri"] = RedirectUri,
            ["code_verifier"] = "verifier-of-the-test-sign-in-0123456789", ["client_id"] = "desktop",
        }));
        var tokens = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        return new SessionState(
            new TokenState(Installation.Live, new AccessToken(tokens.GetProperty("access_token").GetString()!), new RefreshToken(tokens.GetProperty("refresh_token").GetString()!),
                new IdentityToken(tokens.GetProperty("id_token").GetString()!), DateTimeOffset.UtcNow.AddHours(1)),
            new CustomerEnvironment(Northwind, "Northwind", NorthwindProd, "Prod", "Prod"),
            null);
    }

    /// <summary>
    /// Client.Core's channel for the session, with execution tokens fetched through a B2C-only channel.
    /// </summary>
    internal static RemoteChannel Channel(SessionState session)
    {
        var reader = Fake.Of<ISessionStateReader>(("GetState", new Some<SessionState>(session)));
        var invoker = new HttpMessageInvoker(new SocketsHttpHandler());
        var b2COnly = new RemoteChannel(invoker, new InstallationAddressResolver(), reader, null, "desktop");
        var tokens = new ExecutionTokenManager(new ExecutionTokenFetcher(b2COnly, new CloudRequests()), new MemoryCache(new MemoryCacheOptions()), TimeProvider.System);
        return new RemoteChannel(invoker, new InstallationAddressResolver(), reader, tokens, "desktop");
    }
}

[CollectionDefinition(nameof(LocalServer))]
public sealed class LocalServerCollection : ICollectionFixture<LocalServer>;

/// <summary>
/// Answers the named members with the given values (a delegate that is no value of the member's type is
/// called with the member's arguments), every other member with its default (a done task).
/// </summary>
public class Fake : DispatchProxy
{
    private Dictionary<string, object?> _answers = [];

    public static T Of<T>(params (string Member, object? Value)[] answers) where T : class
    {
        var fake = Create<T, Fake>();
        ((Fake)(object)fake)._answers = answers.ToDictionary(answer => answer.Member, answer => answer.Value);
        return fake;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args) =>
        _answers.TryGetValue(method!.Name.Replace("get_", ""), out var value)
            ? value is Delegate answer && !method.ReturnType.IsInstanceOfType(answer) ? answer.DynamicInvoke(args) : value
        : method.ReturnType == typeof(Task) ? Task.CompletedTask
        : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType)
        : null;
}
