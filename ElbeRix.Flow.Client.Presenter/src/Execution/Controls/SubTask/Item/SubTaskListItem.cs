/*
 * Declares a sub-task list item's contracts. The view is initialized with title, icon, enabled
 * state, pills, theme colour and identity. Afterwards only the pills are replaced, and the
 * presenter handles opening and refreshing sub-tasks.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.Item;

public interface ISubTaskListItemPresenter : IControlPresenter, IViewPresenter<ISubTaskListItemView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnOpen { get; }
    PresenterAction OnRefreshSubtasks { get; }
}

public interface ISubTaskListItemView
{
    void Initialize(string title, string icon, bool isEnabled, IReadOnlyCollection<string> pills, ColorCode themeColorCode, Guid identity);
    void UpdateErrandCount(IReadOnlyCollection<string> pills);
}
