/*
 * Serves execution tokens per user, organization, environment and application package, reading
 * from an in-memory cache first and otherwise fetching, parsing and checking a token before
 * caching it. Every cached entry and every in-flight acquisition is tied to the current cache
 * session, which Clear replaces and cancels, so results begun before a Clear are either expired or
 * rejected with SessionChanged. Concurrent misses for the same key and session obtain the same
 * gate from a shared dictionary. Each stored token gets a fresh, increasing version, which
 * RefreshToken uses to tell a rejected token from one another caller has already replaced.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.JsonWebTokens;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

/// <summary>
/// Coordinates Session and Application-Specific Execution Token acquisition, validation, caching, refresh and removal.
/// </summary>
internal sealed class ExecutionTokenManager : IExecutionTokenManager, IExecutionTokenCacheCleaner
{
    /// <summary>
    /// Tokens are dropped from the cache this long before their exp claim so a token is not handed
    /// out just before it lapses.
    /// </summary>
    private static readonly TimeSpan ExpirationMargin = TimeSpan.FromMinutes(1);
    private readonly IExecutionTokenFetcher _fetcher;
    private readonly IMemoryCache _memoryCache;
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// Guards reads and swaps of _cacheSession together with the cache lookups and writes that must
    /// agree with it.
    /// </summary>
    private readonly Lock _cacheLock = new();
    /// <summary>
    /// Keyed by cache key plus session id, so an acquisition started before Clear never shares a
    /// gate with one started after it.
    /// </summary>
    private readonly ConcurrentDictionary<ExecutionTokenFlightKey, SingleFlightGate<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>>> _singleFlightGates = new();
    /// <summary>
    /// Starts at id 0; _nextCacheSessionId is pre-incremented, so the first Clear creates session
    /// 1.
    /// </summary>
    private CacheSession _cacheSession = new(0);
    private long _nextCacheSessionId;
    /// <summary>
    /// Pre-incremented on each store, so the first cached token has version 1 and later ones are
    /// strictly larger.
    /// </summary>
    private long _nextTokenVersion;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionTokenManager"/> class.
    /// </summary>
    /// <param name="fetcher">Raw token and environment selection service.</param>
    /// <param name="memoryCache">Cache used to store acquired tokens.</param>
    /// <param name="timeProvider">Clock used to evaluate token expiration.</param>
    internal ExecutionTokenManager(IExecutionTokenFetcher fetcher, IMemoryCache memoryCache, TimeProvider timeProvider)
    {
        _fetcher = fetcher;
        _memoryCache = memoryCache;
        _timeProvider = timeProvider;
    }

    /// <inheritdoc />
    public async Task<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>> GetToken(SessionState sessionState, ApplicationPackageId packageId, CancellationToken cancellationToken)
    {
        // Fails with UserUnavailable before touching the cache when the session has no user id.
        var keyResult = GetCacheKey(sessionState, packageId);
        if (!keyResult.TryGetSuccessOrFailure(out var key, out var keyError))
        {
            return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(keyError);
        }

        // Captured under the lock so the cache check, the gate key and the later acquisition all
        // refer to the same session.
        CacheSession cacheSession;
        using (_cacheLock.EnterScope())
        {
            cacheSession = _cacheSession;
            if (TryGetCachedTokenLocked(key, cacheSession.Id, out var cachedToken))
            {
                return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Success(cachedToken);
            }
        }

        // Gates live in the dictionary only while an acquisition runs, because the finally below
        // removes them.
        var flightKey = new ExecutionTokenFlightKey(key, cacheSession.Id);
        var gate = _singleFlightGates.GetOrAdd(flightKey, _ => new SingleFlightGate<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>>());
        return await gate.ExecuteAsync(
            async token =>
            {
                try
                {
                    return await AcquireAndCacheAsync(sessionState, key, packageId, cacheSession, token);
                }
                finally
                {
                    // Once removed, the next miss creates a new gate and repeats the cache check
                    // inside AcquireAndCacheAsync.
                    _singleFlightGates.TryRemove(flightKey, out _);
                }
            },
            cancellationToken);
    }

    /// <inheritdoc />
    public async Task<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>> RefreshToken(SessionState sessionState, ApplicationPackageId packageId, VersionedExecutionToken rejectedToken, CancellationToken cancellationToken)
    {
        var keyResult = GetCacheKey(sessionState, packageId);
        if (!keyResult.TryGetSuccessOrFailure(out var key, out var keyError))
        {
            return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(keyError);
        }

        using (_cacheLock.EnterScope())
        {
            if (TryGetCachedTokenLocked(key, _cacheSession.Id, out var cachedToken))
            {
                // Example: rejected version 3 while version 5 is cached means another caller
                // already refreshed, so version 5 is returned without a fetch.
                if (cachedToken.Version != rejectedToken.Version)
                {
                    return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Success(cachedToken);
                }

                // Only the exact rejected version is evicted, forcing GetToken below to miss and
                // fetch again.
                _memoryCache.Remove(key);
            }
        }

        // Runs outside the lock; another caller may cache a token first, in which case that one is
        // returned.
        return await GetToken(sessionState, packageId, cancellationToken);
    }

    /// <inheritdoc />
    public void Clear()
    {
        CacheSession previousSession;
        using (_cacheLock.EnterScope())
        {
            previousSession = _cacheSession;
            // Swapped under the lock so any later session check sees the new session before the
            // old one is cancelled.
            _cacheSession = new CacheSession(Interlocked.Increment(ref _nextCacheSessionId));
        }

        // Cancelling fires the CancellationChangeToken on every entry stored under the old
        // session, expiring them, and runs outside the lock.
        previousSession.Cancel();
    }

    private async Task<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>> AcquireAndCacheAsync(
        SessionState sessionState,
        ExecutionTokenCacheKey key,
        ApplicationPackageId packageId,
        CacheSession cacheSession,
        CancellationToken cancellationToken)
    {
        // Second check under the lock: a Clear since GetToken read the session, or a token stored
        // by an earlier flight, ends the work here.
        using (_cacheLock.EnterScope())
        {
            if (!ReferenceEquals(_cacheSession, cacheSession))
            {
                return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(ExecutionTokenAcquisitionError.SessionChanged);
            }

            if (TryGetCachedTokenLocked(key, cacheSession.Id, out var cachedToken))
            {
                return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Success(cachedToken);
            }
        }

        // The fetch runs outside the lock, so Clear and other lookups are not blocked by network
        // calls.
        var tokenResult = await _fetcher.AcquireToken(sessionState, packageId, cancellationToken);
        if (!tokenResult.TryGetSuccessOrFailure(out var tokenString, out var fetchError))
        {
            return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(fetchError);
        }

        // Any parse failure, missing or out-of-range exp, past expiry or claim mismatch is
        // reported as Malformed and nothing is cached.
        if (!TryCreateExecutionToken(tokenString, out var executionToken, out var parsedToken)
            || !TryGetCacheExpirationWithMargin(parsedToken, out var expiration)
            || !IsValidForCache(parsedToken, key, expiration))
        {
            return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(ExecutionTokenAcquisitionError.Malformed);
        }

        // Third session check: a Clear during the fetch means the token belongs to a replaced
        // session and is not stored.
        using (_cacheLock.EnterScope())
        {
            if (!ReferenceEquals(_cacheSession, cacheSession))
            {
                return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Failure(ExecutionTokenAcquisitionError.SessionChanged);
            }

            var versionedToken = new VersionedExecutionToken(
                executionToken,
                Interlocked.Increment(ref _nextTokenVersion));
            // The entry expires at whichever comes first: exp minus the margin, or cancellation of
            // its session by Clear.
            var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(expiration)
                .AddExpirationToken(new Microsoft.Extensions.Primitives.CancellationChangeToken(cacheSession.Token));
            _memoryCache.Set(key, new CachedExecutionToken(versionedToken, cacheSession.Id), cacheEntryOptions);
            return Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>.Success(versionedToken);
        }
    }

    /// <summary>
    /// Callers must hold _cacheLock. Hits only when the stored entry belongs to the given session
    /// id.
    /// </summary>
    private bool TryGetCachedTokenLocked(ExecutionTokenCacheKey key, long cacheSessionId, out VersionedExecutionToken versionedToken)
    {
        if (_memoryCache.TryGetValue<CachedExecutionToken>(key, out var cachedToken)
            && cachedToken.CacheSessionId == cacheSessionId)
        {
            versionedToken = cachedToken.VersionedToken;
            return true;
        }

        // On a miss cachedToken is default with session id 0, so for any session after the first
        // the Remove also runs, which does nothing for an absent key; a present entry from another
        // session is evicted.
        if (cachedToken.CacheSessionId != cacheSessionId)
        {
            _memoryCache.Remove(key);
        }

        versionedToken = default;
        return false;
    }

    /// <summary>
    /// The key is a record struct, so two keys with equal user, organization, environment and
    /// package are equal in the cache and in the gate dictionary.
    /// </summary>
    private static Result<ExecutionTokenCacheKey, ExecutionTokenAcquisitionError> GetCacheKey(SessionState sessionState, ApplicationPackageId packageId)
    {
        return sessionState.TokenState.GetIdOfUser().TryGetValue(out var userId)
            ? new ExecutionTokenCacheKey(
                userId,
                sessionState.CustomerEnvironment.Organization,
                sessionState.CustomerEnvironment.Environment,
                packageId)
            : ExecutionTokenAcquisitionError.UserUnavailable;
    }

    private static bool TryCreateExecutionToken(string tokenValue, out ExecutionToken executionToken, out JsonWebToken parsedToken)
    {
        executionToken = default;
        parsedToken = null;
        var tokenHandler = new JsonWebTokenHandler();
        // Rejects strings that are not in compact JWT form before attempting a full read.
        if (!tokenHandler.CanReadToken(tokenValue))
        {
            return false;
        }

        try
        {
            parsedToken = tokenHandler.ReadJsonWebToken(tokenValue);
            executionToken = new ExecutionToken(tokenValue);
            return true;
        }
        catch (ArgumentException)
        {
            // Reading can still fail on content that passed the form check; that case is treated
            // as unreadable.
            return false;
        }
    }

    private static bool TryGetCacheExpirationWithMargin(JsonWebToken token, out DateTimeOffset expiration)
    {
        expiration = default;
        // exp must be present and an integer count of Unix seconds. Example: exp 1000 gives a
        // cache expiration at Unix second 940.
        if (!token.TryGetClaim("exp", out var expirationClaim)
            || !long.TryParse(expirationClaim.Value, out var expirationUnixSeconds))
        {
            return false;
        }

        try
        {
            // Values outside the DateTimeOffset range throw here, including when subtracting the
            // margin, and are caught below.
            expiration = DateTimeOffset.FromUnixTimeSeconds(expirationUnixSeconds).Subtract(ExpirationMargin);
            return true;
        }
        catch (ArgumentOutOfRangeException)
        {
            return false;
        }
    }

    private bool IsValidForCache(JsonWebToken token, ExecutionTokenCacheKey key, DateTimeOffset expiration)
    {
        // Checked against the margin-adjusted time, so a token within one minute of exp is already
        // rejected; each GUID claim must equal the matching key part.
        return expiration > _timeProvider.GetUtcNow()
            && HasMatchingGuidClaim(token, "flowAccountId", key.UserId.Value)
            && HasMatchingGuidClaim(token, "organizationId", key.OrganizationId.Value)
            && HasMatchingGuidClaim(token, "environmentId", key.EnvironmentId.Value)
            && HasMatchingGuidClaim(token, "packageId", key.PackageId.Value);
    }

    /// <summary>
    /// A missing claim or one that does not parse as a GUID counts as a mismatch.
    /// </summary>
    private static bool HasMatchingGuidClaim(JsonWebToken token, string claimType, Guid expectedValue)
    {
        return token.TryGetClaim(claimType, out var guidClaim)
            && Guid.TryParse(guidClaim.Value, out var guid)
            && guid == expectedValue;
    }

    /// <summary>
    /// Pairs a session id with the cancellation source whose token is attached to every cache entry
    /// stored under that session.
    /// </summary>
    private sealed class CacheSession
    {
        private readonly CancellationTokenSource _source = new();

        internal CacheSession(long id)
        {
            Id = id;
        }

        internal long Id { get; }

        internal CancellationToken Token => _source.Token;

        /// <summary>
        /// Called only by Clear after this session is no longer current, so no later store reads
        /// Token from the disposed source.
        /// </summary>
        internal void Cancel()
        {
            _source.Cancel();
            _source.Dispose();
        }
    }

    private readonly record struct ExecutionTokenCacheKey(
        UserId UserId,
        OrganizationId OrganizationId,
        EnvironmentId EnvironmentId,
        ApplicationPackageId PackageId);

    private readonly record struct ExecutionTokenFlightKey(ExecutionTokenCacheKey CacheKey, long CacheSessionId);

    /// <summary>
    /// Stores the session id with the token so lookups can ignore and evict entries from a replaced
    /// session.
    /// </summary>
    private readonly record struct CachedExecutionToken(VersionedExecutionToken VersionedToken, long CacheSessionId);
}
