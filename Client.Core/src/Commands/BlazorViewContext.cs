using Client.Core.ViewSessions;

namespace Client.Core.Commands;

/// <summary>
/// The context of one Blazor view; its session id is fixed when the context is made.
/// </summary>
public sealed class BlazorViewContext
{
    public ViewSessionId SessionId { get; } = CreateSessionId();

    public static ViewSessionId CreateSessionId() => new(Guid.NewGuid());
}
