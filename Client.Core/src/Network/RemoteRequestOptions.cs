using System.Net.Http;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using Client.Core.Network.Endpoints;

namespace Client.Core.Network;

/// <summary>
/// Keys and helpers through which an <see cref="HttpRequestMessage"/> sent by the
/// <see cref="RemoteChannel"/> exchanges per-request metadata with its message handlers.
/// </summary>
internal static class RemoteRequestOptions
{
    /// <summary>
    /// The handling policy for a request.
    /// </summary>
    internal static readonly HttpRequestOptionsKey<EndpointPolicy> Policy = new(
        "ElbeRix.EndpointPolicy");

    /// <summary>
    /// The identity of this request.
    /// </summary>
    internal static readonly HttpRequestOptionsKey<RemoteIdentity> Identity = new(
        "ElbeRix.RemoteIdentity");

    /// <summary>
    /// The callback that is able to provide a new <see cref="HttpRequestMessage"/> for the
    /// next retry attempt.
    /// </summary>
    internal static readonly HttpRequestOptionsKey<Func<ValueTask<HttpRequestMessage>>> NextAttempt
        = new("ElbeRix.NextAttempt");

    /// <summary>
    /// Gets the endpoint policy set on this message.
    /// </summary>
    /// <exception cref="ProgrammerSanityException">The policy was missing.</exception>
    internal static EndpointPolicy GetPolicy(this HttpRequestMessage request)
    {
        // Handlers rely on the channel having stored the policy before sending; a request built
        // outside the channel reaches the throw below.
        if (request.Options.TryGetValue(Policy, out var policy))
        {
            return policy;
        }

        // Missing metadata is treated as a wiring bug rather than a recoverable condition, so no
        // default policy is invented.
        throw new ProgrammerSanityException(
            "The request was sent through the Elberix pipeline without an endpoint policy.");
    }

    /// <summary>
    /// Gets the remote identity set on this message.
    /// </summary>
    /// <exception cref="ProgrammerSanityException">The identity was missing.</exception>
    internal static RemoteIdentity GetIdentity(this HttpRequestMessage request)
    {
        // The identity decides which installation, organization and environment headers the
        // handlers apply, so there is no safe fallback when it is absent.
        if (request.Options.TryGetValue(Identity, out var identity))
        {
            return identity;
        }

        throw new ProgrammerSanityException(
            "The request was sent through the Elberix pipeline without a remote identity.");
    }

    /// <summary>
    /// Creates a new request for the next attempt using the callback set on this message.
    /// </summary>
    /// <param name="request">The request that was sent.</param>
    /// <exception cref="ProgrammerSanityException">The callback was missing.</exception>
    internal static ValueTask<HttpRequestMessage> CreateNextAttempt(
        this HttpRequestMessage request)
    {
        // A sent HttpRequestMessage cannot be sent again, so retries need a fresh message from
        // this factory instead of reusing the request.
        if (request.Options.TryGetValue(NextAttempt, out var next))
        {
            // The callback runs once per call; each retry attempt gets its own new message.
            return next();
        }

        throw new ProgrammerSanityException(
            "The request was sent through the Elberix pipeline without a next-attempt factory.");
    }
}
