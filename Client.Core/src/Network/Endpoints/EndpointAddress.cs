/*
 * Represents an endpoint address as either an absolute URL or a path-and-query tagged with one of
 * four kinds.
 */
namespace Client.Core.Network.Endpoints;

public abstract record EndpointAddress
{
    public sealed record Absolute(string Url): EndpointAddress;
    public sealed record Runtime(string PathAndQuery): EndpointAddress;
    public sealed record EnvironmentRuntime(string PathAndQuery): EndpointAddress;
    public sealed record Platform(string PathAndQuery): EndpointAddress;
    public sealed record Telemetry(string PathAndQuery): EndpointAddress;
    /// <summary>
    /// The private constructor allows only the nested records to derive, so these five cases are
    /// the only kinds.
    /// </summary>
    private EndpointAddress() { }
}
