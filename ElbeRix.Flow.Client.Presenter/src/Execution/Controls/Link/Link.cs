/*
 * Presenter of a link control, which acts on initialization and on requests to open the link, and
 * its view, which gets two texts and a link type.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

public interface ILinkPresenter : IControlPresenter, IViewPresenter<ILinkView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnRequestOpenLink { get; }
}

public interface ILinkView
{
    void Initialize(string large, string small, LinkType type);
}
