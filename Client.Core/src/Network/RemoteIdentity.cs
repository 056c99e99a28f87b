using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

/// <summary>
/// This class models the authentication and authorization data required to command/query a
/// remote system. When executing login flows, the library clients need to specify
/// organizations, environments, access tokens etc. for the requests they make
/// (<see cref="Bootstrap"/>). Otherwise the identity is taken from an active session
/// (<see cref="SessionState"/>).
/// </summary>
public abstract record RemoteIdentity
{
    /// <summary>
    /// The private constructor closes the hierarchy: only the nested Bootstrap and Session records
    /// can derive, so code switching on an identity has exactly two cases to handle.
    /// </summary>
    private RemoteIdentity()
    {
    }

    /// <summary>
    /// Identifies a specific <see cref="Installation"/> for the request.
    /// </summary>
    public abstract Installation Installation { get; }

    /// <summary>
    /// Identifies a specific organization for the request, if any.
    /// </summary>
    public abstract OrganizationId? Organization { get; }

    /// <summary>
    /// Identifies a specific <see cref="EnvironmentId"/> for the request, if any.
    /// </summary>
    public abstract EnvironmentId? Environment { get; }

    /// <summary>
    /// This class models the identity data required when executing
    /// bootstrap (log in, etc...) requests.
    /// </summary>
    public sealed record Bootstrap : RemoteIdentity
    {
        /// <summary>
        /// Backing fields let the abstract members be overridden while keeping the values fixed
        /// after construction; record equality compares these fields.
        /// </summary>
        private readonly Installation _installation;
        private readonly Login.AccessToken _accessToken;
        private readonly OrganizationId? _organization;
        private readonly EnvironmentId? _environment;

        /// <param name="installation">The installation to execute the request against.</param>
        /// <param name="accessToken">The customer's identity provider's access token.</param>
        /// <param name="organization">The organization to use, if any.</param>
        /// <param name="environment">The environment to use, if any.</param>
        public Bootstrap(
            Installation installation,
            Login.AccessToken accessToken,
            OrganizationId? organization = default,
            EnvironmentId? environment = default)
        {
            _installation = installation;
            _accessToken = accessToken;
            _organization = organization;
            _environment = environment;
        }

        /// <summary>
        /// Bootstrap identities carry their own installation because no session exists yet during
        /// login flows.
        /// </summary>
        public override Installation Installation => _installation;

        /// <summary>
        /// The customer's identity provider's access token.
        /// </summary>
        public Login.AccessToken AccessToken => _accessToken;

        public override OrganizationId? Organization => _organization;

        public override EnvironmentId? Environment => _environment;
    }

    /// <summary>
    /// This class models a remote identity based on an active session.
    /// </summary>
    /// <param name="State">The session to target.</param>
    public sealed record Session(SessionState State) : RemoteIdentity
    {
        /// <summary>
        /// Every value here is read from the session state on each access, so the identity follows
        /// whatever the session currently holds instead of a snapshot.
        /// </summary>
        public override Installation Installation => State.TokenState.Installation;

        /// <summary>
        /// Organization and environment may be null here too; the session's customer environment
        /// decides whether they are set.
        /// </summary>
        public override OrganizationId? Organization => State.CustomerEnvironment.Organization;

        public override EnvironmentId? Environment => State.CustomerEnvironment.Environment;
    }
}
