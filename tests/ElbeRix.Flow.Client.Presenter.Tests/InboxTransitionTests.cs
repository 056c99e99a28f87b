/*
 * Checks that TryCreateTransition builds the same transition as the constructor from a page's
 * nullable ids and integer context, and refuses when either id is null.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed class InboxTransitionTests
{
    [Fact]
    public void APagesQueryValuesNameATransitionOnlyWithBothIdsAndAKnownContext()
    {
        Guid id = Guid.NewGuid(), version = Guid.NewGuid();

        Assert.True(InboxTransition.TryCreateTransition(id, version, (int)InboxTransitionContext.DiagnosticMode, out var transition));
        Assert.Equal(new InboxTransition(new AppVersionReference(new AppId(id), new AppVersion(version)), InboxTransitionContext.DiagnosticMode), transition);

        Assert.False(InboxTransition.TryCreateTransition(id, null, 0, out _));
        Assert.False(InboxTransition.TryCreateTransition(null, version, 0, out _));
        // Even with both ids present, the context value 7 is refused, so only a known context is
        // accepted.
        Assert.False(InboxTransition.TryCreateTransition(id, version, 7, out _));
    }
}
