using Client.Glossary;

namespace Client.Core.Network.Endpoints;

/// <summary>
/// Closed set of ways a request signs in.
/// </summary>
public abstract record EndpointAuthentication
{
    /// <summary>
    /// Business-to-Customer authentication that uses the standard B2C authentication mechanisms.
    /// </summary>
    public sealed record B2C: EndpointAuthentication
    {
        /// <summary>
        /// One shared instance, since B2C carries no data and the private constructor blocks any
        /// other.
        /// </summary>
        public static B2C Instance { get; } = new();
        private B2C() { }
    }
    
    /// <summary>
    /// Execution token authentication, uses the provided execution token for request authentication.
    /// </summary>
    /// <param name="PackageId">
    /// The identifier of the application package that generated the execution token.
    /// </param>
    public sealed record ExecutionToken(ApplicationPackageId PackageId): EndpointAuthentication;
    
    /// <summary>
    /// Private so the nested records stay the only authentication kinds.
    /// </summary>
    private EndpointAuthentication() { }
}
