/*
 * Presenter of a list presentation's prompt and its view, which gets only the prompt text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Prompt;

public interface IListPresentationPromptPresenter : IControlPresenter, IViewPresenter<IListPresentationPromptView>
{
    PresenterAction OnInitialize { get; }
}

public interface IListPresentationPromptView
{
    void Initialize(string prompt);
}
