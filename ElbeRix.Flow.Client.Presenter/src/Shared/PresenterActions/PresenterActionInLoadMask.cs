namespace ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

/// <summary>
/// A presenter action that shows a load mask from its start until it ends, failed or not.
/// </summary>
public class PresenterActionInLoadMask(PresenterAction action, ILoadMask loadMask, Action<Exception> failed)
{
    public void Run() => PresenterAction.Observe(RunMasked(), failed);

    private async Task RunMasked()
    {
        loadMask.Show();
        try
        {
            await action.ExecuteAsync();
        }
        finally
        {
            loadMask.Hide();
        }
    }
}
