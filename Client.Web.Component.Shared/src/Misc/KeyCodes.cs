namespace Client.Web.Component.Shared.Misc;

/// <summary>
/// Weight for <see cref="KeyEventService.Connect"/> of a dialog that reads every key down; it
/// gets the keys before the page beneath (which connects with 1).
/// </summary>
public static class KeyCodes
{
    public const int KeyDown = (int)KeyEventService.Priority.Dialog;
}
