using Client.Glossary;

namespace Client.Core.Network.Endpoints;

/// <summary>
/// Records compare by value, so two policies built with equal fields are equal.
/// </summary>
public sealed record EndpointPolicy(
    EndpointAuthentication Authentication, NetworkRetryMode Retry, bool RequiresConnectivity
)
{
    /// <summary>
    /// Standard endpoint policy for most endpoints, uses the default authentication and retry policies.
    /// </summary>
    public static readonly EndpointPolicy Standard = new(
        Authentication: EndpointAuthentication.B2C.Instance,
        Retry: NetworkRetryMode.DeliveryIndeterminate,
        RequiresConnectivity: true
    );
    
    /// <summary>
    /// Fail-fast endpoint policy, disables retrying and does not require connectivity before dispatching requests.
    /// </summary>
    public static readonly EndpointPolicy FailFast = new(
        Authentication: EndpointAuthentication.B2C.Instance,
        Retry: NetworkRetryMode.None,
        RequiresConnectivity: false
    );

    /// <summary>
    /// Non-idempotent endpoint policy, disables retrying if it is likely that the preparation of the HTTP
    /// Client generated the response. If the response was likely generated at least in part by the server
    /// in another network location, or successfully delivered by the client to the server, retrying will
    /// still be enabled.
    /// </summary>
    public static readonly EndpointPolicy NonIdempotent = Standard with {
        Retry = NetworkRetryMode.FailedToSend
    };

    /// <summary>
    /// Each With method returns a copy with one field replaced and leaves the shared static
    /// policies unchanged.
    /// </summary>
    public EndpointPolicy WithExecutionToken(ApplicationPackageId packageId) => this with {
        Authentication = new EndpointAuthentication.ExecutionToken(packageId)
    };

    /// <summary>
    /// Turns retry off while keeping the sign-in mode and the connectivity requirement.
    /// </summary>
    public EndpointPolicy WithoutRetry() => this with {
        Retry = NetworkRetryMode.None
    };

    public EndpointPolicy WithServerFailureRetry() => this with {
        Retry = NetworkRetryMode.ServerFailure
    };
}
