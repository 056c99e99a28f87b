using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Shows the host's dialogs; each call returns at once and answers through the actions passed.
/// </summary>
public interface IDialogViewer
{
    void ShowMessageDialog(string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation);
    void ShowInformationDialog(string title, string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation);
    void ShowQuestionDialog(string title, string message, bool cancelable, string positiveText, string negativeText, Action onPositiveAction, Action onNegativeAction, bool setCancelAction = true);
    void ShowItemQuestionDialog(string title, bool cancelable, string[] items, Action<int> onItemSelectedAction);
    void ShowBasicAuthenticationDialog(BasicAuthDialogParameters parameters, Action<string, string> onSubmit, Action onCancel);
}

/// <summary>
/// The texts of a user name and password prompt, and the user name to start with.
/// </summary>
public record BasicAuthDialogParameters(string Title, string UsernameLabel, string PasswordLabel, string SubmitText, string CancelText, string DefaultUsername);
