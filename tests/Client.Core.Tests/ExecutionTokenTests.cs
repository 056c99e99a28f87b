/*
 * Drives ExecutionTokenManager with a counting fake fetcher and hand-built JWTs to show which
 * fetched tokens it accepts and when it fetches again. The theory varies the token's expiry and
 * package and expects Malformed whenever one of them is off. The fact checks that a second
 * GetToken reuses the cached token and that RefreshToken fetches a new one.
 */
using Client.Core.Authentication;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework;
using Microsoft.Extensions.Caching.Memory;

namespace Client.Core.Tests;

public sealed class ExecutionTokenTests
{
    private static readonly ApplicationPackageId Package = new(Guid.NewGuid());

    private sealed class Fetcher(Func<string> token) : IExecutionTokenFetcher
    {
        /// <summary>
        /// Counts AcquireToken calls, so a test can tell a cache hit (no new call) from a fetch.
        /// </summary>
        public int Calls;

        public Task<Result<string, ExecutionTokenAcquisitionError>> AcquireToken(SessionState session, ApplicationPackageId packageId, CancellationToken cancellationToken)
        {
            Calls++;
            // The string converts implicitly to the Result type; token() runs on every call, so
            // each fetch builds a new JWT.
            return Task.FromResult<Result<string, ExecutionTokenAcquisitionError>>(token());
        }
    }

    /// <summary>
    /// Carries the test session's user, organization and environment, so only expiry and package
    /// vary; exp is in Unix seconds, and passing another Guid makes a token for a different
    /// package.
    /// </summary>
    private static string Token(TimeSpan expiresIn, Guid? package = null) => TestSessions.Jwt(new()
    {
        ["exp"] = DateTimeOffset.UtcNow.Add(expiresIn).ToUnixTimeSeconds(),
        ["flowAccountId"] = TestSessions.User.Value.ToString(),
        ["organizationId"] = TestSessions.Organization.Value.ToString(),
        ["environmentId"] = TestSessions.Environment.Value.ToString(),
        ["packageId"] = (package ?? Package.Value).ToString(),
    });

    private static ExecutionTokenManager Manager(Fetcher fetcher) =>
        new(fetcher, new MemoryCache(new MemoryCacheOptions()), TimeProvider.System);

    /// <summary>
    /// 600 s with the right package is accepted; a foreign package, or only 30 s left (inside the
    /// manager's expiry margin), is rejected.
    /// </summary>
    [Theory]
    [InlineData(600, false, true)]
    [InlineData(600, true, false)]
    [InlineData(30, false, false)]
    public async Task Token_is_accepted_only_for_the_session_and_package_and_beyond_the_expiry_margin(int expiresInSeconds, bool otherPackage, bool accepted)
    {
        var manager = Manager(new Fetcher(() => Token(TimeSpan.FromSeconds(expiresInSeconds), otherPackage ? Guid.NewGuid() : null)));

        var result = await manager.GetToken(TestSessions.Create(), Package, CancellationToken.None);

        // The result is true on success; on failure the error comes out through the second out
        // parameter.
        Assert.Equal(accepted, result.TryGetSuccessOrFailure(out _, out var error));
        if (!accepted)
            Assert.Equal(ExecutionTokenAcquisitionError.Malformed, error);
    }

    [Fact]
    public async Task Token_is_cached_until_refreshed_after_a_rejection()
    {
        var fetcher = new Fetcher(() => Token(TimeSpan.FromMinutes(10)));
        var manager = Manager(fetcher);
        var session = TestSessions.Create();

        Assert.True((await manager.GetToken(session, Package, CancellationToken.None)).TryGetSuccessOrFailure(out var first, out _));
        Assert.True((await manager.GetToken(session, Package, CancellationToken.None)).TryGetSuccessOrFailure(out var cached, out _));
        Assert.True((await manager.RefreshToken(session, Package, first, CancellationToken.None)).TryGetSuccessOrFailure(out var refreshed, out _));

        Assert.Equal(first, cached);
        Assert.NotEqual(first.Version, refreshed.Version);
        // Two calls: the first GetToken and the refresh; the second GetToken was answered from the
        // cache.
        Assert.Equal(2, fetcher.Calls);
    }
}
