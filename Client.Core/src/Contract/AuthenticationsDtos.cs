/*
 * Holds the two interactive sign-in contracts, OAuth and basic credentials. Each passes timestamp,
 * display name and login-hint flag to a shared base record, and carries its own settings as
 * init-only properties.
 */
namespace Client.Core.Contract;

/// <summary>
/// Timestamp, ExternalSystemDisplayName and PrefillLoginHint go only to the base constructor, while
/// the other parameters become the init properties below, so a with-expression can replace any of
/// them.
/// </summary>
public record OAuthInteractiveAuthenticationContract(string Authority,
                                                     string ClientId,
                                                     string Scopes,
                                                     Dictionary<string, string> ExtraQueryParameters,
                                                     bool PrivateSession,
                                                     long Timestamp,
                                                     bool Pkce,
                                                     string ExternalSystemDisplayName,
                                                     bool PrefillLoginHint) : InteractiveAuthenticationContractBaseDto(Timestamp, ExternalSystemDisplayName, PrefillLoginHint)
{
    public string Authority { get; init; } = Authority;
    public string ClientId { get; init; } = ClientId;
    public string Scopes { get; init; } = Scopes;
    /// <summary>
    /// Record equality compares this dictionary by reference, so contracts holding separate
    /// dictionaries with equal entries are not equal.
    /// </summary>
    public Dictionary<string, string> ExtraQueryParameters { get; init; } = ExtraQueryParameters;
    public bool PrivateSession { get; init; } = PrivateSession;
    public bool Pkce { get; init; } = Pkce;
}

/// <summary>
/// The base-record parameters come first here, unlike the OAuth contract, so positional callers
/// must follow this order.
/// </summary>
public record BasicInteractiveAuthenticationContract(long Timestamp,
                                                     string ExternalSystemDisplayName,
                                                     bool PrefillLoginHint,
                                                     string UserName,
                                                     bool AuthenticationNeeded,
                                                     string PublicEncryptionKey) : InteractiveAuthenticationContractBaseDto(Timestamp, ExternalSystemDisplayName, PrefillLoginHint)
{
    public string UserName { get; init; } = UserName;
    public bool AuthenticationNeeded { get; init; } = AuthenticationNeeded;
    public string PublicEncryptionKey { get; init; } = PublicEncryptionKey;
}
