namespace Engine.Scripting2.Runtime.Lib;

/// <summary>
/// How a script's HTTP request signs in with OpenID Connect; an unset option leaves the choice to the sender.
/// </summary>
public sealed record OpenIDConnectParameters(string Authority, string ClientId)
{
    public string? Name { get; init; }
    public string? Scope { get; init; }
    public IReadOnlyDictionary<string, string>? AdditionalParameters { get; init; }
    public IReadOnlyList<string>? AdditionalEndpointBaseAddresses { get; init; }
    public bool? PrivateSession { get; init; }
    public bool? ValidateEndpoints { get; init; }
    public bool? ValidateIssuer { get; init; }
    public bool? ValidateAudience { get; init; }
    public bool? RequireHttpsMetadata { get; init; }
    public bool? PrefillUserEmail { get; init; }
}
