/*
 * Presenter of a category heading in a list presentation, and its view, which gets only that
 * heading's text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Category;

public interface IListPresentationCategoryPresenter : IControlPresenter, IViewPresenter<IListPresentationCategoryView>
{
    PresenterAction OnInitialize { get; }
}

public interface IListPresentationCategoryView
{
    void Initialize(string text);
}
