/*
 * Holds a session's token state, customer environment and per-connector authentication token
 * states keyed by authentication configuration id. The connector map is read and written through
 * an immutable-dictionary JSON converter.
 */
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Glossary;
using Client.Glossary.JsonConverters;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Client.Core.Session;

public record SessionState(
    TokenState TokenState,
    CustomerEnvironment CustomerEnvironment,
    [property: JsonConverter(typeof(ImmutableDictionaryConverter<AuthenticationConfigurationId, AuthenticationTokenState>))]
    ImmutableDictionary<AuthenticationConfigurationId, AuthenticationTokenState>? ConnectorTokenStates
) {
    /// <summary>
    /// A null constructor argument, such as a map absent from the JSON, becomes an empty
    /// dictionary, so code reading this after construction does not need a null check.
    /// </summary>
    public ImmutableDictionary<AuthenticationConfigurationId, AuthenticationTokenState> ConnectorTokenStates { get; init; } = 
        ConnectorTokenStates ?? ImmutableDictionary<AuthenticationConfigurationId, AuthenticationTokenState>.Empty;
}
