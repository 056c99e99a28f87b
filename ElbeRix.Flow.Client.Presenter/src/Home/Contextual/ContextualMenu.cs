/*
 * An app's contextual menu. The view gets the app and its entries, and the presenter has one
 * action for each ContextualMenuItemType besides initialization.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Home.Contextual;

public interface IContextualMenuPresenter : IViewPresenter<IContextualMenuView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStartApplication { get; }
    PresenterAction OnRestartApplication { get; }
    PresenterAction OnStopApplication { get; }
    PresenterAction OnStartDiagnostic { get; }
    PresenterAction OnToggleFavorite { get; }
    PresenterAction OnOpenInbox { get; }
}

public interface IContextualMenuView
{
    void Initialize(IApplication application, List<ContextualMenuItem> menuItems);
}
