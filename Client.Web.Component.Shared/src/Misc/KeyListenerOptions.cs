namespace Client.Web.Component.Shared.Misc;

/// <summary>
/// Weights for <see cref="KeyEventService.Connect"/> of the dialogs that answer Enter and/or
/// Escape; combined with | they stay above the page beneath (which connects with 1).
/// </summary>
public static class KeyListenerOptions
{
    public const int RegisterEnterKey = 2;
    public const int RegisterEscapeKey = 4;
}
