/*
 * Keeps the current session state in memory and writes each change through to storage. Every put
 * or remove goes through UpdateState, which swaps in a modified copy of the immutable state record
 * and writes it. The swap and write happen under a one-slot semaphore, so concurrent updates
 * cannot lose each other's changes. Clear marks the container invalid for good: GetState then
 * returns nothing and later writes are skipped. CreateNew writes the initial state at once, while
 * FromStorage only wraps a state already stored.
 */
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Glossary;
using ElbeRix.Framework.Util;
using Polly.Registry;
using Polly;
using CollectionExtensions = System.Collections.Generic.CollectionExtensions;

namespace Client.Core.Session;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types")]
public class SessionStateContainer : ISessionStateContainer
{
    private readonly ISessionStateStorage _sessionStateStorage;

    private SessionState _sessionState;
    /// <summary>
    /// One-slot semaphore that serialises UpdateState and Clear.
    /// </summary>
    private readonly SemaphoreSlim _lockSemaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Once false it is never set back to true, so a cleared container stays unusable.
    /// </summary>
    private bool _isValid = true;

    public SessionStateContainer(ISessionStateStorage sessionStateStorage, SessionState sessionState)
    {
        _sessionStateStorage = sessionStateStorage;
        _sessionState = sessionState;
    }

    public static async Task<SessionStateContainer> CreateNew(ISessionStateStorage storage, SessionState state)
    {
        var container = new SessionStateContainer(storage, state);
        await container.Write();
        return container;
    }

    public static async Task<IMaybe<ISessionStateContainer>> FromStorage(ISessionStateStorage storage)
        => (await storage.Read())
            .Match(
                state => new SessionStateContainer(storage, state).ToSome<ISessionStateContainer>(),
                Actually.No<ISessionStateContainer>
            );

    /// <summary>
    /// The updater runs inside the lock, so each update builds on the latest state. If Write
    /// throws, the in-memory state is already replaced, and the finally block still frees the lock.
    /// </summary>
    private async Task UpdateState(Func<SessionState> updater)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            _sessionState = updater();
            await Write();
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    public async Task PutTokenState(TokenState tokenState)
    {
        await UpdateState(() => _sessionState with {TokenState = tokenState});
    }

    public async Task PutAuthenticationTokenState(AuthenticationConfigurationId configurationId,
        AuthenticationTokenState state)
    {
        // SetItem replaces any existing entry for the same configuration id rather than adding a
        // duplicate.
        await UpdateState(() => _sessionState with
        {
            ConnectorTokenStates =
                _sessionState.ConnectorTokenStates.SetItem(configurationId, state)
        });
    }

    public async Task PutEdgeUrl(EdgeUrl? edgeUrl)
    {
        await UpdateState(() =>
            _sessionState with
            {
                CustomerEnvironment = _sessionState.CustomerEnvironment with
                {
                    EdgeUrl = edgeUrl
                }
            });
    }

    public async Task RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId)
    {
        await UpdateState(() => _sessionState with
        {
            ConnectorTokenStates = _sessionState.ConnectorTokenStates.Remove(configurationId)
        });
    }

    /// <summary>
    /// Marks the container invalid before clearing storage, so an update racing with this call
    /// skips its write and cannot restore the cleared state. Clear takes the lock, so a write
    /// already in flight lands before storage is cleared.
    /// </summary>
    public async Task Clear()
    {
        _isValid = false;
        await _lockSemaphore.WaitAsync();
        try
        {
            await _sessionStateStorage.Clear();
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    /// <summary>
    /// Reads without the lock, returning whichever state was last assigned.
    /// </summary>
    public IMaybe<SessionState> GetState()
        => _isValid ? _sessionState.ToSome() : Actually.No<SessionState>();

    private async Task Write()
    {
        // This check is what makes a write racing with Clear a no-op.
        if (_isValid)
        {
            await _sessionStateStorage.Write(_sessionState);
        }
    }

    
}
