namespace Client.Web.Component.Shared.Misc;

/// <summary>
/// Key listener weights by component, for <see cref="KeyEventService.Connect"/>.
/// </summary>
public enum ListenerType
{
    SettingsDialogComponent = (int)KeyEventService.Priority.Dialog
}
