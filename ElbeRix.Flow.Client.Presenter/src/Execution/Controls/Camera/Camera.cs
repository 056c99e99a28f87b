/*
 * Camera control contract. The view gets its strings, prompt, camera availability and busy flag,
 * then values as optional stream openers. The presenter saves, edits or clears the picture. The
 * view is told when a save completes.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

public interface ICameraPresenter : IControlPresenter, IViewPresenter<ICameraView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<FileInputData> OnSave { get; }
    PresenterAction OnEdit { get; }
    PresenterAction OnClear { get; }
}

public interface ICameraView
{
    void Initialize(ICameraStrings strings, string prompt, bool canUseCamera, bool processing);
    Task SetValue(IMaybe<Func<Task<Stream>>> fileStream);
    void OnSaveComplete();
    Task UpdateValue(FileInputData data, IMaybe<Func<Task<Stream>>> fileStream);
    void UpdateProcess(bool busy);
}
