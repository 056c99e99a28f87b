/*
 * Tests an option type, Maybe with Some and None built through Actually and extension methods, an
 * Either that holds one of two sides, and a Result that holds a success or a failure. Each test
 * builds values and reads them back through TryGetValue, Otherwise, Match, Switch and the Select
 * and Bind combinators. Selectors and fallbacks that throw mark the branches that must not run for
 * the value held.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Framework.Tests;

public sealed class MaybeAndResultTests
{
    [Fact]
    public void Some_composes_through_select_bind_and_the_readers()
    {
        // "42" parses to 42, which is positive, so Bind yields Some(84).
        var maybe = "42".ToSome().Select(int.Parse).Bind(n => n > 0 ? Actually.Yes(n * 2) : Actually.No<int>());

        Assert.True(maybe.TryGetValue(out var value));
        Assert.Equal(84, value);
        // The fallback factory throws, so this passes only if it is not called for a Some.
        Assert.Equal(84, maybe.Otherwise(() => throw new InvalidOperationException()));
        Assert.Equal("84", maybe.Match(n => n.ToString(), () => "none"));
        Assert.True(maybe.SelectOrFalse(n => n == 84));
        Assert.Equal("84", maybe.SelectOrEmpty(n => n.ToString()));
        // IsNone with an out parameter still hands out the held value when it returns false.
        Assert.False(maybe.IsNone(out var held));
        Assert.Equal(84, held);
    }

    [Fact]
    public void None_falls_back_and_runs_no_selector()
    {
        // The type arguments are spelled out because a lambda that only throws gives nothing to
        // infer the result type from, and the throw proves None skips the selector.
        var maybe = Actually.No<string>().Select<string, int>(_ => throw new InvalidOperationException());

        Assert.False(maybe.TryGetValue(out _));
        Assert.True(maybe.IsNone());
        Assert.Equal(-1, maybe.Otherwise(-1));
        Assert.Equal(-2, maybe.Otherwise(() => -2));
        Assert.False(maybe.SelectOrFalse(_ => true));
        Assert.Equal(string.Empty, maybe.SelectOrEmpty(n => n.ToString()));
        // The throwing action makes the test fail if IfSome runs anything on a None.
        maybe.IfSome(_ => throw new InvalidOperationException());
    }

    [Fact]
    public void A_maybe_is_some_only_for_a_value_that_is_there()
    {
        // The implicit conversion from a plain value gives a Some.
        Maybe<int> converted = 5;

        Assert.True(converted.IsSome());
        // A default-constructed Maybe is None.
        Assert.True(new Maybe<int>().IsNone());
        // The positional pattern checks that Some returns a Some<string> whose deconstructed value
        // is "a".
        Assert.True(Maybe<string>.Some("a") is Some<string>("a"));
        Assert.True(((string?)null).ToMaybe().IsNone());
        Assert.True(((int?)null).ToMaybe().IsNone());
        Assert.Equal(3, ((int?)3).ToMaybe().Otherwise(0));
        // An empty string counts as absent for ToMaybeIfNotEmpty.
        Assert.True("".ToMaybeIfNotEmpty().IsNone());
        Assert.True(Actually.FromNullable<DateTime>(null).IsNone());
        // If(false).Then must not call its factory, which would throw here.
        Assert.True(Actually.If(false).Then<int>(() => throw new InvalidOperationException()).IsNone());
        Assert.Equal(7, Actually.If(true).Then(() => 7).Otherwise(0));
    }

    [Fact]
    public void Sequences_give_their_first_match_or_none()
    {
        int[] numbers = [3, 8, 5, 8];

        // In [3, 8, 5, 8] the first element above 4 is 8, found at index 1, the first of the two
        // 8s.
        Assert.Equal(8, numbers.FirstOrNone(n => n > 4).Otherwise(0));
        Assert.Equal(1, numbers.FirstIndexOrNone(n => n == 8).Otherwise(-1));
        Assert.True(numbers.FirstIndexOrNone(n => n > 9).IsNone());
        Assert.True(Array.Empty<int>().FirstOrNone().IsNone());
        // Every occurrence of 8 is removed, so [3, 8, 5, 8] becomes [3, 5].
        Assert.Equal([3, 5], numbers.ExceptElement(8));
    }

    /// <summary>
    /// Two Nones compare equal, while a None and a Some do not.
    /// </summary>
    [Theory]
    [InlineData("a", "a", true)]
    [InlineData("a", "b", false)]
    [InlineData("a", null, false)]
    [InlineData(null, null, true)]
    public void Value_equality_compares_the_held_values(string? left, string? right, bool equal) =>
        Assert.Equal(equal, left.ToMaybe().ValueEquals(right.ToMaybe()));

    [Fact]
    public void Switch_runs_the_branch_of_what_is_held()
    {
        var seen = new List<string>();

        "x".ToSome().Switch(seen.Add, () => seen.Add("none"));
        Actually.No<string>().Switch(seen.Add, () => seen.Add("none"));
        // Constructing from a string fills the right side, so the second action runs.
        new Either<int, string>("right").Switch(n => seen.Add("left"), seen.Add);

        Assert.Equal(["x", "none", "right"], seen);
    }

    [Fact]
    public void Either_holds_one_side()
    {
        IEither<int, string> left = new Either<int, string>(1);

        Assert.Equal("1", left.Match(n => n.ToString(), s => s));
        Assert.Equal(1, left.Left().Otherwise(0));
        Assert.True(left.Right().IsNone());
    }

    [Fact]
    public void Result_gives_its_success_or_its_failure()
    {
        // The implicit conversions pick the side by type: the int becomes a success and the string
        // a failure.
        Result<int, string> success = 3;
        Result<int, string> failure = "broken";

        // The method returns true with the value in the first out parameter, or false with the
        // error in the second.
        Assert.True(success.TryGetSuccessOrFailure(out var value, out _));
        Assert.Equal(3, value);
        Assert.False(success.TryGetFailure(out _));
        Assert.False(failure.TryGetSuccessOrFailure(out _, out var error));
        Assert.Equal("broken", error);
        Assert.True(Result<int, string>.Failure("x").TryGetFailure(out var failed));
        Assert.Equal("x", failed);
    }
}
