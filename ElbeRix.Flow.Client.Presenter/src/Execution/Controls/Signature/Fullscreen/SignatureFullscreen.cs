/*
 * Presenter of a fullscreen signature, which takes saves as a stream factory and clears, and its
 * view, whose asynchronous initialization may start from an existing signature.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;

public interface ISignatureFullscreenPresenter : IViewPresenter<ISignatureFullscreenView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<Func<Stream>> OnSave { get; }
    PresenterAction OnClear { get; }
}

public interface ISignatureFullscreenView
{
    Task Initialize(string prompt, IMaybe<Func<Task<Stream>>> value);
    void Clear();
    void OnSaveComplete();
}
