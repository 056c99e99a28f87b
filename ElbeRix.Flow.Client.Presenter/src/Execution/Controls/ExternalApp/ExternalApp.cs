/*
 * External app control: the view shows a prompt, a large and a small text, an icon, and whether
 * the app can run.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;

public interface IExternalAppPresenter : IControlPresenter, IViewPresenter<IExternalAppView>
{
    PresenterAction OnInitialize { get; }
}

public interface IExternalAppView
{
    void Initialize(string prompt, string largeText, string smallText, string icon, bool canRun);
}
