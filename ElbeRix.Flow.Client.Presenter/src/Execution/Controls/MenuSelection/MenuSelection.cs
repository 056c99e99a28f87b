/*
 * Presenter of a menu selection, which reports the chosen index and completion, and its view.
 * Update replaces the values together with the selected index, while UpdateSelectedIndex moves
 * only the selection.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;

public interface IMenuSelectionPresenter : IControlPresenter, IViewPresenter<IMenuSelectionView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<int> OnSelectedValue { get; }
    PresenterAction OnCompleted { get; }
}

public interface IMenuSelectionView
{
    void Initialize(string prompt, IReadOnlyList<string> values, int selectedIndex, IMenuSelectionStrings strings, bool takeFocus);
    void Update(IReadOnlyList<string> values, int selectedIndex);
    void UpdateSelectedIndex(int selectedIndex);
}
