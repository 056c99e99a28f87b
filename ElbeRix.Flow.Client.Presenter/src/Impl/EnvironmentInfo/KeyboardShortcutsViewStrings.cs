/*
 * Texts of the keyboard shortcuts view: every property asks the translations anew, on each read,
 * for the key "KeyboardShortcutsView." plus its own name, giving an English text beside the key.
 * They are key names (Alt, Ctrl, Enter, Esc, Shift, Space, Tab), a few names of parts of the app,
 * and descriptions of actions, most of those ending in Text.
 */
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.EnvironmentInfo;

public sealed class KeyboardShortcutsViewStrings(Translations translations) : IKeyboardShortcutsViewStrings
{
    /// <summary>
    /// Members stand in ordinal name order, so key names, names of parts and action texts are
    /// interleaved rather than grouped.
    /// </summary>
    public string AltKey => translations.Translate("KeyboardShortcutsView.AltKey", "Alt");
    /// <summary>
    /// ApplicationPackages sorts before Applications because ordinal order puts 'P' before 's';
    /// both carry no Text suffix.
    /// </summary>
    public string ApplicationPackages => translations.Translate("KeyboardShortcutsView.ApplicationPackages", "Application packages");
    public string Applications => translations.Translate("KeyboardShortcutsView.Applications", "Applications");
    public string CloseDialogText => translations.Translate("KeyboardShortcutsView.CloseDialogText", "Close dialog");
    /// <summary>
    /// The property names the control key in full, while its English text is the short form "Ctrl".
    /// </summary>
    public string ControlKeyShort => translations.Translate("KeyboardShortcutsView.ControlKeyShort", "Ctrl");
    public string DisplayDateText => translations.Translate("KeyboardShortcutsView.DisplayDateText", "Show date picker");
    public string EnterKey => translations.Translate("KeyboardShortcutsView.EnterKey", "Enter");
    public string EscKey => translations.Translate("KeyboardShortcutsView.EscKey", "Esc");
    public string ExitWorkflowText => translations.Translate("KeyboardShortcutsView.ExitWorkflowText", "Exit workflow");
    public string GoToPreviousControlText => translations.Translate("KeyboardShortcutsView.GoToPreviousControlText", "Go to previous control");
    public string Inboxes => translations.Translate("KeyboardShortcutsView.Inboxes", "Inboxes");
    /// <summary>
    /// The view's own title, whose key repeats the view's name after the prefix.
    /// </summary>
    public string KeyboardShortcuts => translations.Translate("KeyboardShortcutsView.KeyboardShortcuts", "Keyboard shortcuts");
    public string MoveToDefaultNextStepText => translations.Translate("KeyboardShortcutsView.MoveToDefaultNextStepText", "Go to next step");
    /// <summary>
    /// Left and right in the names become Previous and Next in the English texts.
    /// </summary>
    public string NavigateApplicationLeftText => translations.Translate("KeyboardShortcutsView.NavigateApplicationLeftText", "Previous application");
    public string NavigateApplicationRightText => translations.Translate("KeyboardShortcutsView.NavigateApplicationRightText", "Next application");
    public string NavigateComponentsText => translations.Translate("KeyboardShortcutsView.NavigateComponentsText", "Move between components");
    /// <summary>
    /// Here Down becomes Next and Up becomes Previous.
    /// </summary>
    public string NavigateInboxItemsDownText => translations.Translate("KeyboardShortcutsView.NavigateInboxItemsDownText", "Next inbox item");
    public string NavigateInboxItemsUpText => translations.Translate("KeyboardShortcutsView.NavigateInboxItemsUpText", "Previous inbox item");
    public string NavigateItemsInListsText => translations.Translate("KeyboardShortcutsView.NavigateItemsInListsText", "Move through list items");
    public string NavigateNextTablePageText => translations.Translate("KeyboardShortcutsView.NavigateNextTablePageText", "Next table page");
    public string NavigatePreviousTablePageText => translations.Translate("KeyboardShortcutsView.NavigatePreviousTablePageText", "Previous table page");
    public string OpenCalendarText => translations.Translate("KeyboardShortcutsView.OpenCalendarText", "Open calendar");
    public string OpenSearchText => translations.Translate("KeyboardShortcutsView.OpenSearchText", "Open search");
    public string OpenWorkflowContextualMenuText => translations.Translate("KeyboardShortcutsView.OpenWorkflowContextualMenuText", "Open workflow menu");
    public string OrLowerCase => translations.Translate("KeyboardShortcutsView.OrLowerCase", "or");
    public string PauseWorkflowText => translations.Translate("KeyboardShortcutsView.PauseWorkflowText", "Pause workflow");
    /// <summary>
    /// Execute in the name becomes "run" in the English text.
    /// </summary>
    public string SelectAndExecuteText => translations.Translate("KeyboardShortcutsView.SelectAndExecuteText", "Select and run");
    public string SelectItemInListText => translations.Translate("KeyboardShortcutsView.SelectItemInListText", "Select list item");
    public string ShiftKey => translations.Translate("KeyboardShortcutsView.ShiftKey", "Shift");
    /// <summary>
    /// The key is named SpaceBar, the English text just "Space".
    /// </summary>
    public string SpaceBarKey => translations.Translate("KeyboardShortcutsView.SpaceBarKey", "Space");
    public string StartWorkflowText => translations.Translate("KeyboardShortcutsView.StartWorkflowText", "Start workflow");
    public string TabKey => translations.Translate("KeyboardShortcutsView.TabKey", "Tab");
    /// <summary>
    /// Unlike its neighbour it lacks the Text suffix; its English text differs from
    /// ToggleSearchText only by naming the table search.
    /// </summary>
    public string ToggleSearchTable => translations.Translate("KeyboardShortcutsView.ToggleSearchTable", "Show or hide table search");
    public string ToggleSearchText => translations.Translate("KeyboardShortcutsView.ToggleSearchText", "Show or hide search");
}
