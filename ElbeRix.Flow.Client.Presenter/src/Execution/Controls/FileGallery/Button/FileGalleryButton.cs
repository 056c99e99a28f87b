/*
 * File gallery button: the view is set up with strings, camera use, file, busy and add-many flags,
 * and the allowed file types. It asks for a FileSizeMode through a callback, and the presenter
 * adds files.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Button;

public interface IFileGalleryButtonPresenter : IControlPresenter, IViewPresenter<IFileGalleryButtonView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<IEnumerable<FileInputData>> OnAddFiles { get; }
}

public interface IFileGalleryButtonView
{
    void Initialize(IFileGalleryStrings strings, bool canUseCamera, bool hasFiles, bool busy, bool allowAddMany, IReadOnlyList<string> allowedFileTypes);
    void PromptSizeDecision(Action<FileSizeMode> mode);
    void UpdateProcess(bool busy);
}
