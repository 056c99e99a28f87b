/*
 * Runs interactive authentication so that concurrent callers for the same configuration id share
 * one in-flight task. Every registered operation and every ExecuteWithPendingState call runs one
 * at a time behind a shared semaphore. A second lock guards adding and removing entries, so a
 * finished task is dropped only after it was stored.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Client.Glossary;

namespace Client.Core.Authentication;

public class AuthenticationStateManager 
    : IInteractiveAuthenticationStateManager
    , ISessionAuthenticationStateManager
{
    /// <summary>
    /// Held around GetOrAdd and around each removal, so a removal cannot run before the entry it
    /// removes is stored.
    /// </summary>
    private readonly SemaphoreSlim _registrationSemaphore = new(1, 1);
    /// <summary>
    /// Shared by PerformPendingOperation and ExecuteWithPendingState, so at most one of their
    /// operations runs at any time, across all configuration ids.
    /// </summary>
    private readonly SemaphoreSlim _operationSemaphore = new(1, 1);

    private readonly ConcurrentDictionary<
            AuthenticationConfigurationId,
            Task<InteractiveAuthenticationResponse>
        > _pendingAuthentications = new();

    public Task<InteractiveAuthenticationResponse> GetOrAddPendingAuthentication(
        AuthenticationConfigurationId configurationId,
        Func<Task<InteractiveAuthenticationResponse>> operation)
    {
        // GetOrAddInternal yields the stored task itself; Unwrap turns that into a task that
        // completes with the response or fault.
        return GetOrAddInternal(configurationId, operation).Unwrap();
    }

    private async Task<Task<InteractiveAuthenticationResponse>> GetOrAddInternal(
        AuthenticationConfigurationId configurationId,
        Func<Task<InteractiveAuthenticationResponse>> operation)
    {
        await _registrationSemaphore.WaitAsync();
        try
        {
            // Under the lock the factory runs at most once for an absent id, so a later caller for
            // the same id gets the first caller's task.
            return _pendingAuthentications.GetOrAdd(configurationId, id => PerformPendingOperation(id, operation));
        }
        finally
        {
            _registrationSemaphore.Release();
        }
    }

    private async Task<InteractiveAuthenticationResponse> PerformPendingOperation(
        AuthenticationConfigurationId configurationId,
        Func<Task<InteractiveAuthenticationResponse>> operation)
    {        
        await _operationSemaphore.WaitAsync();        
        try
        {
            var response = await operation();

            await _registrationSemaphore.WaitAsync();            
            try
            {
                // Removing the entry on success and on failure lets the next request for this id
                // start a fresh operation instead of reusing a completed task.
                _pendingAuthentications.TryRemove(configurationId, out _);
            }
            finally
            {
                _registrationSemaphore.Release();
            }

            return response;
        }
        catch
        {
            await _registrationSemaphore.WaitAsync();            
            try
            {
                _pendingAuthentications.TryRemove(configurationId, out _);
            }
            finally
            {
                _registrationSemaphore.Release();
            }

            throw;
        }
        finally
        {            
            _operationSemaphore.Release();
        }
    }

    public bool TryGetPendingAuthentication(
        AuthenticationConfigurationId configurationId, 
        [NotNullWhen(true)] out Task<InteractiveAuthenticationResponse>? pending)
    {
        return _pendingAuthentications.TryGetValue(configurationId, out pending);
    }

    public async Task<T> ExecuteWithPendingState<T>(Func<Task<T>> operation)
    {
        await _operationSemaphore.WaitAsync();
        try 
        {
            return await operation();
        } 
        finally
        {
            _operationSemaphore.Release();
        }
    }    
}
