/*
 * Describes one pinned step with a fixed id, icon and color. Its contents are built by a factory
 * the creator supplies, along with an open-state query and a click action. A click rebuilds
 * Contents only while the step is closed, then runs the click action.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels;

public class PinnedStepViewModel(PinnedStepId id,
                                 string icon,
                                 ColorCode color,
                                 Func<UserStepViewModel> createUserStepViewModel,
                                 Action clickAction,
                                 Func<bool> isOpen)
{
        
    private readonly Func<UserStepViewModel> _createUserStepViewModel = createUserStepViewModel;
    private readonly Func<bool> _isOpen = isOpen;
    private readonly Action _clickAction = clickAction;

    public PinnedStepId Id { get; } = id;

    /// <summary>
    /// Asks the supplied delegate on each read, so the value is never cached here.
    /// </summary>
    public bool IsOpen => _isOpen();

    public void ReloadPinnedContent() => Contents = _createUserStepViewModel();

    public string Icon { get; } = icon;

    public ColorCode Color { get; } = color;

    /// <summary>
    /// Null until Click on a closed step or ReloadPinnedContent builds it.
    /// </summary>
    public UserStepViewModel Contents { get; private set; }

    public void Click()
    {
        // The open state is checked before the click action runs. A step that is already open
        // keeps its current contents object.
        if (!_isOpen())
        {
            Contents = _createUserStepViewModel();
        }

        _clickAction();
    }
}
