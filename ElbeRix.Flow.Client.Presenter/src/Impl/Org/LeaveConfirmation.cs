using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// Leaves the open environment (log-out, another environment) at once, or, when that leaves its sync
/// work behind, once the user says so; later runs the leaving the way the presenter runs its actions.
/// The host's log-out (it shows the login view) starts on the UI's thread.
/// </summary>
public sealed class LeaveConfirmation(IDialogViewer dialogViewer, ITranslatedStringsResolver translatedStringsResolver, Action<Func<Task>> later, IUIThreadRunner uiThreadRunner)
{
    public Task LogOut(bool leavesUnsyncedWork, ILogOutInvoker logOutInvoker) =>
        Leave(leavesUnsyncedWork, translatedStringsResolver.Resolve<IProfileViewStrings>().LogOutText, () =>
            uiThreadRunner.InvokeAsync(logOutInvoker.OnLogOut.Start));

    public Task SwitchEnvironment(bool leavesUnsyncedWork, Func<Task> switchEnvironment) =>
        Leave(leavesUnsyncedWork, translatedStringsResolver.Resolve<IProfileViewStrings>().SwitchEnvironmentText, switchEnvironment);

    private async Task Leave(bool leavesUnsyncedWork, string leaveText, Func<Task> leave)
    {
        if (!leavesUnsyncedWork)
        {
            await leave();
            return;
        }
        var strings = translatedStringsResolver.Resolve<IProfileViewStrings>();
        dialogViewer.ShowQuestionDialog(strings.UnsyncedWorkTitle, strings.UnsyncedWorkText, true, leaveText,
            translatedStringsResolver.Resolve<IDialogStrings>().Cancel, () => later(leave), () => { });
    }
}
