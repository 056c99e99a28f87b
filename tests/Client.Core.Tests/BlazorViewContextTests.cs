/*
 * Checks by reflection that SessionId cannot be written, and that CreateSessionId returns a
 * non-empty id that differs between calls.
 */
using Client.Core.Commands;
using Client.Core.ViewSessions;

namespace Client.Core.Tests;

public sealed class BlazorViewContextTests
{
    [Fact]
    public void SessionId_does_not_expose_string_setter()
    {
        var property = typeof(BlazorViewContext).GetProperty(nameof(BlazorViewContext.SessionId));

        Assert.NotNull(property);
        Assert.False(property.CanWrite);
    }

    [Fact]
    public void CreateSessionId_creates_a_new_view_session_id()
    {
        Assert.NotEqual(ViewSessionId.Empty, BlazorViewContext.CreateSessionId());
        // Compares the Value of two separate calls, so each call must yield a fresh id.
        Assert.NotEqual(BlazorViewContext.CreateSessionId().Value, BlazorViewContext.CreateSessionId().Value);
    }
}
