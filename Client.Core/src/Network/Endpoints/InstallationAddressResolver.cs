/*
 * Turns an abstract endpoint address into a full URL for a given identity. Fixed addresses pass
 * through unchanged, and the other address kinds append their path to a base address chosen by
 * installation. The environment runtime kind prefers the session's edge URL. A single environment
 * variable, when set, replaces every installation base address and is read again on each call.
 */
using Client.Glossary;

namespace Client.Core.Network.Endpoints;

public sealed class InstallationAddressResolver : IInstallationAddressResolver
{
    /// <summary>
    /// An address type not listed here throws, so a new EndpointAddress subtype needs its own case.
    /// </summary>
    public string Resolve(EndpointAddress address, RemoteIdentity identity) => address switch
    {
        EndpointAddress.Absolute absolute => absolute.Url,
        EndpointAddress.Runtime runtime => RuntimeBaseAddress(identity.Installation) + runtime.PathAndQuery,
        EndpointAddress.Platform platform => PlatformBaseAddress(identity.Installation) + platform.PathAndQuery,
        EndpointAddress.Telemetry telemetry => TelemetryBaseAddress(identity.Installation) + telemetry.PathAndQuery,
        EndpointAddress.EnvironmentRuntime environmentRuntime => EnvironmentRuntimeBaseAddress(identity) + environmentRuntime.PathAndQuery,
        _ => throw new ArgumentOutOfRangeException(nameof(address), address, "Unsupported endpoint address."),
    };

    /// <summary>
    /// Set, this variable (a base address such as <c>http://127.0.0.1:5080</c>) replaces every
    /// base address below, so all calls reach that one server.
    /// </summary>
    public const string BaseAddressVariable = "CLIENT_SERVER_BASE_ADDRESS";

    private static string? BaseAddressOverride => System.Environment.GetEnvironmentVariable(BaseAddressVariable)?.TrimEnd('/');

    /// <summary>
    /// Any installation not listed falls back to the Live address; the three methods below follow
    /// the same pattern.
    /// </summary>
    public static string RuntimeBaseAddress(Installation installation) => BaseAddressOverride ?? installation switch
    {
        Installation.Trunk => "https://trunk.app.flowdev.example",
        Installation.QA => "https://qa.app.flowdev.example",
        Installation.Stage => "https://stage.app.flowdev.example",
        Installation.Live => "https://app.flowcloud.example",
        _ => "https://app.flowcloud.example",
    };

    public static string PlatformBaseAddress(Installation installation) => BaseAddressOverride ?? installation switch
    {
        Installation.Trunk => "https://trunk.build.flowdev.example",
        Installation.QA => "https://qa.build.flowdev.example",
        Installation.Stage => "https://stage.build.flowdev.example",
        Installation.Live => "https://build.flowcloud.example",
        _ => "https://build.flowcloud.example",
    };

    /// <summary>
    /// Telemetry uses an explicit port 4320 on every installation, but the override replaces both
    /// the host and the port.
    /// </summary>
    public static string TelemetryBaseAddress(Installation installation) => BaseAddressOverride ?? installation switch
    {
        Installation.Trunk => "https://otel-trunk.flowdev.example:4320",
        Installation.QA => "https://otel-qa.flowdev.example:4320",
        Installation.Stage => "https://otel-stage.flowdev.example:4320",
        Installation.Live => "https://otel.flowcloud.example:4320",
        _ => "https://otel.flowcloud.example:4320",
    };

    /// <summary>
    /// Only a session identity has environment state, so a bootstrap identity throws here rather
    /// than silently using a default.
    /// </summary>
    private static string EnvironmentRuntimeBaseAddress(RemoteIdentity identity)
    {
        if (identity is not RemoteIdentity.Session session)
        {
            throw new ArgumentException("An environment runtime address can only be resolved for a session identity.", nameof(identity));
        }

        // The installation comes from the session's token state rather than the identity, and
        // without an edge URL the runtime base address is used.
        return session.State.CustomerEnvironment.EdgeUrl?.Value ?? RuntimeBaseAddress(session.State.TokenState.Installation);
    }
}
