/*
 * Interactive authentication settings as an abstract base record that System.Text.Json serializes
 * polymorphically, with one discriminator string per concrete variant. The OpenId variant adds
 * authority, client and validation options and passes the shared timestamp, display name and
 * login-hint flag up to the base.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Core.Contract;

[JsonDerivedType(typeof(OpenIdInteractiveAuthenticationContract), "OpenId")]
[JsonDerivedType(typeof(OAuthInteractiveAuthenticationContract), "OAuth")]
[JsonDerivedType(typeof(BasicInteractiveAuthenticationContract), "BasicInteractive")]
public abstract record InteractiveAuthenticationContractBaseDto(
    long Timestamp,
    string? ExternalSystemDisplayName,
    bool PrefillLoginHint);

public static class InteractiveContractExtensions
{
    public static string GetDisplayName(this InteractiveAuthenticationContractBaseDto contract)
    {
        // A null contract or a blank display name both yield the fallback "Unknown", so this
        // method never returns an empty or whitespace string.
        if(string.IsNullOrWhiteSpace(contract?.ExternalSystemDisplayName))
            return "Unknown";

        return contract.ExternalSystemDisplayName;
    }
}

public record OpenIdInteractiveAuthenticationContract(
    string Authority,
    string ClientId,
    string Scopes,
    Dictionary<string, string> ExtraQueryParameters,
    bool PrivateSession,
    bool ValidateEndpoints,
    bool ValidateIssuerName,
    bool ValidateTokenIssuerName,
    string[]? AdditionalEndpointBaseAddresses,
    bool RequireHttps,
    long Timestamp,
    string? PublicEncryptionKey,
    string? ExternalSystemDisplayName,
    bool PrefillLoginHint) : InteractiveAuthenticationContractBaseDto(Timestamp, ExternalSystemDisplayName, PrefillLoginHint);
