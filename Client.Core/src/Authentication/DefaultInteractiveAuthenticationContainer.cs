/*
 * Reads and writes per-configuration token states through the session state. The session reader
 * and writer are obtained from factories on each call. Reads return null when there is no reader,
 * no session or no entry for the configuration. Put and remove do nothing when no writer is
 * available.
 */
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

public class DefaultInteractiveAuthenticationContainer : IInteractiveAuthenticationContainer, IInteractiveAuthenticationReader, IInteractiveAuthenticationWriter
{
    /// <summary>
    /// These factories are invoked on every call, so each operation uses whatever session writer or
    /// reader is current at that moment.
    /// </summary>
    private readonly Func<IMaybe<ISessionStateWriter>> _sessionStateWriter;
    private readonly Func<IMaybe<ISessionStateReader>> _sessionStateReader;

    public DefaultInteractiveAuthenticationContainer(
        Func<IMaybe<ISessionStateWriter>> sessionStateWriter,
        Func<IMaybe<ISessionStateReader>> sessionStateReader)
    {
        _sessionStateWriter = sessionStateWriter;
        _sessionStateReader = sessionStateReader;
    }

    public ValueTask<AuthenticationTokenState> GetTokenState(AuthenticationConfigurationId configurationId)
    {
        // Absence is signalled with null rather than None; the token state resolver treats null as
        // "no stored state".
        if (!_sessionStateReader.Invoke().TryGetValue(out var reader) || !reader.GetState().TryGetValue(out var session))
        {
            return ValueTask.FromResult<AuthenticationTokenState>(null);
        }

        return session.ConnectorTokenStates.TryGetValue(configurationId, out var tokenState) ? ValueTask.FromResult(tokenState) : ValueTask.FromResult<AuthenticationTokenState>(null);
    }

    public async ValueTask RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId)
    {
        if (_sessionStateWriter.Invoke().TryGetValue(out var writer))
        {
            await writer.RemoveAuthenticationTokenState(configurationId);
        }
    }

    public async ValueTask PutAuthenticationTokenState(AuthenticationConfigurationId configurationId, AuthenticationTokenState tokenState)
    {
        if (_sessionStateWriter.Invoke().TryGetValue(out var writer))
        {
            await writer.PutAuthenticationTokenState(configurationId, tokenState);
        }
    }
}
