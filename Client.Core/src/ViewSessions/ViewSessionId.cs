namespace Client.Core.ViewSessions;

/// <summary>
/// Identifies one view session of the Blazor host.
/// </summary>
public readonly record struct ViewSessionId(Guid Value)
{
    public static readonly ViewSessionId Empty = new(Guid.Empty);
}
