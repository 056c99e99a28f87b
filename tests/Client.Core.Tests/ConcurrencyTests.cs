using Client.Core.Execution;
using Client.Core.Session;
using Client.Glossary;

namespace Client.Core.Tests;

/// <summary>
/// Calls that overlap, as the window's pages and the background work make them.
/// </summary>
public sealed class ConcurrencyTests
{
    [Fact]
    public async Task Steps_pinned_at_once_in_one_app_all_stay_pinned()
    {
        var written = new TaskCompletionSource();
        var state = ClientStateContainer.CreateNew(Fake.Of<IClientStateStorage>(("Write", (Func<ClientState, Task>)(_ => written.Task))), Fake.Of<ISessionStateContainer>());
        var app = new AppId(Guid.NewGuid());
        var order = new PinPath(null, "Order");

        // The first pin holds the state while its write is under way; the others wait for it.
        var pins = new[] { order, new PinPath(order, "Line"), new PinPath(order, "Summary") }.Select(path => state.PinPath(app, path)).ToList();
        written.SetResult();
        await Task.WhenAll(pins);

        Assert.Equal(3, state.GetState().PinnedPaths[app].Count);
    }

    [Fact]
    public async Task A_resource_whose_check_failed_once_is_checked_and_fetched_again()
    {
        var resources = new AsyncResourceManager<string>();
        var checks = 0;
        ValueTask<bool> Stored(string _) => ++checks == 2 ? throw new IOException("Storage busy") : ValueTask.FromResult(false);
        Task<bool> Fetch(string _, CancellationToken __) => Task.FromResult(true);

        await Assert.ThrowsAsync<IOException>(() => resources.ProcessResourceAsync(Stored, Fetch, "price list", CancellationToken.None));

        Assert.True(await resources.ProcessResourceAsync(Stored, Fetch, "price list", CancellationToken.None));
    }
}
