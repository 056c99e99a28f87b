/*
 * Presenter of a list selection's prompt, which passes filter text changes on, and its view, which
 * can be searchable and use a camera scanner. UpdateFilter lets the presenter set the filter text
 * shown.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Prompt;

public interface IListSelectionPromptPresenter : IControlPresenter, IViewPresenter<IListSelectionPromptView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnChangeFilter { get; }
}

public interface IListSelectionPromptView
{
    void Initialize(string text, bool searchable, string filter, bool canUseCameraScanner, IListSelectionStrings strings);
    void UpdateFilter(string value);
}
