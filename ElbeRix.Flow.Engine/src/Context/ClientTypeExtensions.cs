using ElbeRix.Flow.Engine.Runtime;

namespace ElbeRix.Flow.Engine.Context;

public static class ClientTypeExtensions
{
    /// <summary>
    /// The name scripts see, e.g. "web".
    /// </summary>
    public static string ToName(this ClientType clientType) => clientType.ToString().ToLowerInvariant();
}
