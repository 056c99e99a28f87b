/*
 * Presenter of a file gallery category, which takes initialization and flagged group clicks, and
 * its view, which is set up with a title and a collapsed state.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Category;

public interface IFileGalleryCategoryPresenter : IControlPresenter, IViewPresenter<IFileGalleryCategoryView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<bool> OnGroupClick { get; }
}

public interface IFileGalleryCategoryView
{
    void Initialize(string title, bool collapsed);
}
