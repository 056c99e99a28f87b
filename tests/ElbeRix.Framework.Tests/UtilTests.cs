/*
 * Tests small helpers: a keyed cache that reuses values and can dispose those it drops, a queue of
 * actions held until a value arrives, a one-shot value holder, list and dictionary extensions,
 * GetOrAdd and a background task runner. The nested Disposable records whether Dispose ran, which
 * is how the cache tests see disposal.
 */
using System.Collections.Immutable;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Framework.Tests;

public sealed class UtilTests
{
    private sealed class Disposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose() => IsDisposed = true;
    }

    [Fact]
    public void A_proxy_reuses_the_value_of_the_same_key_and_disposes_what_it_replaces()
    {
        // With disposal on, clearing a key disposes the value stored under it.
        var proxy = new ReuseProxy<int, Disposable>(shouldDisposeOfOldValue: true);
        var first = proxy.Get(1, _ => new Disposable());

        // The factory throws, so a second Get for key 1 must return the cached value without
        // calling it.
        Assert.Same(first, proxy.Get(1, _ => throw new InvalidOperationException()));
        // Get without a factory gives None for a missing key.
        Assert.True(proxy.Get(2).IsNone());

        var second = proxy.Get(2, _ => new Disposable());
        // Clearing key 1 disposes its value but leaves key 2 in place.
        proxy.Clear(1);

        Assert.True(first.IsDisposed);
        Assert.Same(second, proxy.Get(2).Otherwise(() => null!));

        proxy.Clear(2);

        Assert.True(second.IsDisposed);
        Assert.True(proxy.Get(2).IsNone());
    }

    [Fact]
    public void A_proxy_without_disposal_leaves_old_values_alone()
    {
        var proxy = new ReuseProxy<int, Disposable>(shouldDisposeOfOldValue: false);
        var value = new Disposable();
        proxy.Put(1, value);

        // ForceClear empties the cache, and with disposal off the value stays undisposed.
        proxy.ForceClear();

        Assert.False(value.IsDisposed);
        Assert.True(proxy.Get(1).IsNone());
    }

    [Fact]
    public void Deferred_actions_wait_for_the_value_then_run_at_once()
    {
        var actions = new DeferredActions<string>();
        var seen = new List<string>();

        // An action run before Initialize is held, then runs with "v" on Initialize; later actions
        // run at once, keeping the order early then late.
        actions.Run(v => seen.Add("early " + v));
        Assert.Empty(seen);

        actions.Initialize("v");
        actions.Run(v => seen.Add("late " + v));

        Assert.Equal(["early v", "late v"], seen);
    }

    [Fact]
    public void A_single_use_value_is_used_once()
    {
        var single = new SingleUse<string>();
        var seen = new List<string>();

        // Do before Put sees nothing; the first Do after Put takes the value, so the third call
        // finds it gone.
        single.Do(seen.Add);
        single.Put("once");
        single.Do(seen.Add);
        single.Do(seen.Add);

        Assert.Equal(["once"], seen);
    }

    [Fact]
    public void Ranges_are_replaced_in_place_or_in_a_copy()
    {
        var list = new List<int> { 1, 2, 3, 4 };
        IReadOnlyList<int> source = [1, 2, 3, 4];

        // Two elements from index 1 (2 and 3) are removed and 7, 8, 9 inserted in their place.
        list.ReplaceRange(1, 2, [7, 8, 9]);

        Assert.Equal([1, 7, 8, 9, 4], list);
        // On a copy, index 2 with count 2 drops 3 and 4 and puts 9 there, leaving the source
        // unchanged.
        Assert.Equal([1, 2, 9], source.ReplacingRange(2, 2, 9.Yield()));
        Assert.Equal([1, 2, 3, 4], source);
        Assert.Equal([1, 2, 3, 4, 5], source.And(5));
        // Key 1 already exists, so its value 1 is replaced by 2 in the returned dictionary.
        Assert.Equal(2, ImmutableDictionary<int, int>.Empty.Add(1, 1).TryInsertOrUpdate(1, 2)[1]);
    }

    [Fact]
    public void Get_or_add_makes_a_missing_value_once()
    {
        var dictionary = new Dictionary<int, string>();

        Assert.Equal("made", dictionary.GetOrAdd(1, () => "made"));
        // The throwing factory proves the stored value is returned without making a new one.
        Assert.Equal("made", dictionary.GetOrAdd(1, () => throw new InvalidOperationException()));
    }

    [Fact]
    public async Task Background_work_runs_and_a_forgotten_failure_is_not_thrown()
    {
        var runner = new BackgroundTaskRunner();
        var ran = false;

        // Awaiting this makes sure ran is set before the assertion.
        await runner.RunInBackground(() => Task.Run(() => ran = true));
        // A faulted task handed to FireAndForget must not throw into the test.
        runner.FireAndForget(() => Task.FromException(new InvalidOperationException()));

        Assert.True(ran);
    }
}
