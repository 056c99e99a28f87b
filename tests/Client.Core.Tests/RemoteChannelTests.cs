/*
 * Drives a token refresh through RemoteChannel and TokenExchangeService against an HttpListener on
 * loopback, then checks the raw request the listener received and the parsed reply. The base
 * address comes from an environment variable read by InstallationAddressResolver, so the test sets
 * it before building the channel and clears it in finally. The session reader returns the
 * TestSessions state, whose access token, organization and environment are expected as request
 * headers.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Tests;

/// <summary>
/// Tests in one xunit collection run one after another, which matters here because the base address
/// is a process-wide environment variable.
/// </summary>
[Collection(nameof(LocalServer))]
public sealed class RemoteChannelTests
{
    private sealed class FixedSession(SessionState state) : ISessionStateReader
    {
        public IMaybe<SessionState> GetState() => new Some<SessionState>(state);
    }

    [Fact]
    public async Task Token_refresh_reaches_the_configured_local_server_with_reserved_headers_and_payload()
    {
        // Takes a free port from the OS and releases it at once, so the HttpListener below can
        // claim the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, $"http://127.0.0.1:{port}/");
        try
        {
            var configurationId = new AuthenticationConfigurationId(Guid.NewGuid());
            using var invoker = new HttpMessageInvoker(new SocketsHttpHandler());
            var channel = new RemoteChannel(invoker, new InstallationAddressResolver(), new FixedSession(TestSessions.Create()), null, "desktop");

            // The refresh is started but not awaited yet, because it can only complete once the
            // listener below has answered.
            var pending = new TokenExchangeService(channel, new EnvironmentRequests())
                .RefreshTokenAsync(configurationId, new RefreshToken("r1"), CancellationToken.None);
            var context = await listener.GetContextAsync();
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(
                "{\"accessToken\":\"a2\",\"accessTokenExpiresAt\":\"2030-01-01T00:00:00Z\",\"refreshToken\":\"r2\",\"refreshTokenExpiresAt\":\"2031-01-01T00:00:00Z\"}"));
            // Closing the response ends it, which lets the pending refresh finish reading and
            // parsing the JSON.
            context.Response.Close();
            var result = await pending;

            Assert.Equal("POST /execution/v1/tokenRefresh", $"{context.Request.HttpMethod} {context.Request.Url!.AbsolutePath}");
            Assert.Equal("Bearer user-token", context.Request.Headers["Authorization"]);
            Assert.Equal(TestSessions.Organization.ToString(), context.Request.Headers["X-OrgId"]);
            Assert.Equal(TestSessions.Environment.ToString(), context.Request.Headers["X-EnvId"]);
            Assert.Equal("desktop", context.Request.Headers["X-Origin"]);
            Assert.Equal("application/json", context.Request.ContentType);
            // The body is compared as exact text, so property names, their order and the absence
            // of whitespace are all part of what is checked.
            Assert.Equal($"{{\"configurationId\":\"{configurationId.Value}\",\"refreshToken\":\"r1\"}}", body);
            Assert.True(result.TryGetSuccessOrFailure(out var tokens, out _));
            Assert.Equal(("a2", "r2"), (tokens.AccessToken, tokens.RefreshToken));
        }
        finally
        {
            Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, null);
        }
    }
}
