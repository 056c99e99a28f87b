/*
 * Localised texts of the keyboard shortcuts view. They cover a heading and section titles for
 * applications, packages and inboxes. They name keys such as Alt, Shift, Tab, Esc, Enter and the
 * space bar, plus a short Control. They give one description per shortcut action, from starting,
 * pausing or exiting a workflow to moving through lists, table pages and controls.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.EnvironmentInfo;

public interface IKeyboardShortcutsViewStrings : IStrings
{
    string AltKey { get; }
    string ApplicationPackages { get; }
    string Applications { get; }
    string CloseDialogText { get; }
    string ControlKeyShort { get; }
    string DisplayDateText { get; }
    string EnterKey { get; }
    string EscKey { get; }
    string ExitWorkflowText { get; }
    string GoToPreviousControlText { get; }
    string Inboxes { get; }
    string KeyboardShortcuts { get; }
    string MoveToDefaultNextStepText { get; }
    string NavigateApplicationLeftText { get; }
    string NavigateApplicationRightText { get; }
    string NavigateComponentsText { get; }
    string NavigateInboxItemsDownText { get; }
    string NavigateInboxItemsUpText { get; }
    string NavigateItemsInListsText { get; }
    string NavigateNextTablePageText { get; }
    string NavigatePreviousTablePageText { get; }
    string OpenCalendarText { get; }
    string OpenSearchText { get; }
    string OpenWorkflowContextualMenuText { get; }
    string OrLowerCase { get; }
    string PauseWorkflowText { get; }
    string SelectAndExecuteText { get; }
    string SelectItemInListText { get; }
    string ShiftKey { get; }
    string SpaceBarKey { get; }
    string StartWorkflowText { get; }
    string TabKey { get; }
    string ToggleSearchTable { get; }
    string ToggleSearchText { get; }
}
