/*
 * Presenter of a file gallery's header, which acts on initialization, and its view, which gets
 * only a title.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Header;

public interface IFileGalleryHeaderPresenter : IControlPresenter, IViewPresenter<IFileGalleryHeaderView>
{
    PresenterAction OnInitialize { get; }
}

public interface IFileGalleryHeaderView
{
    void Initialize(string title);
}
