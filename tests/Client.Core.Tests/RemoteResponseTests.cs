/*
 * Builds RemoteResponse objects from hand-made HttpResponseMessages through RemoteResponseFactory.
 * It checks how status codes, the x-success header, the Location header and error bodies are
 * interpreted. Every response uses one runtime endpoint with the standard policy, so the policy
 * carried onto a Location endpoint can be compared against it.
 */
using System.Net;
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using ElbeRix.Framework.Util;

namespace Client.Core.Tests;

public sealed class RemoteResponseTests
{
    private static readonly RemoteEndpoint Endpoint = new(new EndpointAddress.Runtime("/users/v2"), EndpointPolicy.Standard);

    private static Task<RemoteResponse> Create(HttpStatusCode status, Action<HttpResponseMessage>? setup = null)
    {
        // An empty body is the default; setup may replace the content or add headers before the
        // factory reads the message.
        var message = new HttpResponseMessage(status) { Content = new StringContent("") };
        setup?.Invoke(message);
        return RemoteResponseFactory.Create(message, Endpoint, CancellationToken.None);
    }

    /// <summary>
    /// 202 Accepted counts as success but keeps its own remote status, while 502 collapses into the
    /// generic Failure status.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, RemoteStatusCode.Success, true)]
    [InlineData(HttpStatusCode.NoContent, RemoteStatusCode.Success, true)]
    [InlineData(HttpStatusCode.Accepted, RemoteStatusCode.Accepted, true)]
    [InlineData(HttpStatusCode.Unauthorized, RemoteStatusCode.Unauthorized, false)]
    [InlineData(HttpStatusCode.UnsupportedMediaType, RemoteStatusCode.UnsupportedMediaType, false)]
    [InlineData(HttpStatusCode.BadGateway, RemoteStatusCode.Failure, false)]
    public async Task Status_codes_map_to_remote_status_and_success(HttpStatusCode status, RemoteStatusCode expected, bool isSuccess)
    {
        using var response = await Create(status);
        Assert.Equal(expected, response.RemoteStatus);
        Assert.Equal(isSuccess, response.IsSuccess);
    }

    [Fact]
    public async Task X_SUCCESS_false_turns_a_200_into_an_error()
    {
        // A 200 status alone is not enough for success: an x-success header of "False" turns the
        // response into Errored.
        using var response = await Create(HttpStatusCode.OK, m => m.Headers.Add("x-success", "False"));
        Assert.Equal(ResponseStatusCode.Errored, response.ResponseStatus);
        Assert.False(response.IsSuccess);
    }

    [Fact]
    public async Task Accepted_with_location_gives_an_absolute_endpoint_with_the_same_policy()
    {
        // The Location from a 202 becomes an absolute endpoint address that takes over the
        // original endpoint's policy.
        using var response = await Create(HttpStatusCode.Accepted, m => m.Headers.Location = new Uri("https://host.example/poll/1"));
        Assert.True(response.Location.TryGetValue(out var location));
        Assert.Equal(new EndpointAddress.Absolute("https://host.example/poll/1"), location.Address);
        Assert.Equal(EndpointPolicy.Standard, location.Policy);
    }

    /// <summary>
    /// A JSON errors array yields its code and message, and plain text yields a message with no
    /// code. An empty JSON object yields no reported error, so the reason falls back to the known
    /// kind for 404.
    /// </summary>
    [Theory]
    [InlineData("{\"errors\":[{\"code\":7,\"message\":\"Broken\"}]}", 7, "Broken")]
    [InlineData("Gateway down", null, "Gateway down")]
    [InlineData("{}", null, null)]
    public async Task Error_bodies_become_reported_errors_or_else_the_status_reason(string body, int? code, string? message)
    {
        using var response = await Create(HttpStatusCode.NotFound, m => m.Content = new StringContent(body));

        var reason = (await response.ToRemoteCallFailedException(ReportedErrorSource.Server, CancellationToken.None)).Reason;

        if (message is null)
            Assert.Equal(new FailureReason.Known(KnownReasonKind.NotFound), reason);
        else
            Assert.Equal(new ReportedError(code, message), Assert.Single(Assert.IsType<FailureReason.ServerReported>(reason).Errors));
    }
}
