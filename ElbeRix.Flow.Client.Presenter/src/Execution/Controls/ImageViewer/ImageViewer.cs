/*
 * Presenter of an image viewer and its view, which gets an optional URI, an optional icon stream
 * source, whether the URI is valid, and texts.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;

public interface IImageViewerPresenter : IControlPresenter, IViewPresenter<IImageViewerView>
{
    PresenterAction OnInitialize { get; }
}

public interface IImageViewerView
{
    void Initialize(IMaybe<string> uri, IMaybe<Func<Task<Stream>>> iconFile, bool validUri, IImageViewerStrings strings);
}
