using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// Leaves the open environment (log-out, another environment) at once, or, when that leaves its sync
/// work behind, once the user says so; later runs the leaving the way the presenter runs its actions.
/// </summary>
public sealed class LeaveConfirmation(IDialogViewer dialogViewer, ITranslatedStringsResolver translatedStringsResolver, Action<Func<Task>> later)
{
    public Task LogOut(bool leavesUnsyncedWork, ILogOutInvoker logOutInvoker) =>
        Leave(leavesUnsyncedWork, translatedStringsResolver.Resolve<IProfileViewStrings>().LogOutText, () =>
        {
            logOutInvoker.OnLogOut.Start();
            return Task.CompletedTask;
        });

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
