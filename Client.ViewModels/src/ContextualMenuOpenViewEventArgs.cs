/*
 * Carries a newly created contextual menu view model to handlers of a menu-open event.
 */
namespace Client.ViewModels;

public class ContextualMenuOpenViewEventArgs : EventArgs
{
    public ContextualMenuViewModel ViewModel { get; }

    public ContextualMenuOpenViewEventArgs(ContextualMenuViewModel viewModel)
    {
        this.ViewModel = viewModel;
    }
}
