namespace Client.Core.Network;

/// <summary>
/// This class lists headers that the <see cref="RemoteChannel"/> sets
/// automatically and that therefore cannot be added manually to a
/// request.
/// </summary>
public static class ReservedHeaderNames
{
    /// <summary>
    /// The organization header.
    /// </summary>
    public const string Organization = "X-OrgId";

    /// <summary>
    /// The environment header.
    /// </summary>
    public const string Environment = "X-EnvId";

    /// <summary>
    /// The origin header.
    /// </summary>
    public const string Origin = "X-Origin";

    /// <summary>
    /// The authorization header.
    /// </summary>
    public const string Authorization = "Authorization";

    /// <summary>
    /// A set of all reserved header names.
    /// </summary>
    public static readonly IReadOnlySet<string> All = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        Organization,
        Environment,
        Origin,
        Authorization,
    };
}
