namespace ElbeRix.Flow.Client.Presenter.Home.Contextual;

public enum ContextualMenuItemType
{
    Start,
    Restart,
    Stop,
    Diagnostic,
    FavoriteToggle,
    OpenInbox
}

/// <summary>
/// One entry of an app's contextual menu.
/// </summary>
public record ContextualMenuItem(ContextualMenuItemType Type, string Text, bool IsDisabled = false);
