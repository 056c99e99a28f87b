using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// What an app's contextual menu offers depends on: an inbox opens, an app starts (and, with a running
/// execution, restarts or stops); either becomes or stops being a favourite.
/// </summary>
public sealed record ContextualMenuState(bool IsInbox, bool IsRunning, bool IsFavorite);

/// <summary>
/// The work behind the menu's entries, done by the screen that opened the menu.
/// </summary>
public sealed record ContextualMenuActions(Func<Task> Start, Func<Task> Restart, Func<Task> Stop, Func<Task> ToggleFavorite, Func<Task> OpenInbox);

/// <summary>
/// The contextual menu of one app: its entries follow the app's state when the menu opens, and each
/// entry runs the opening screen's work for it.
/// </summary>
public class ContextualMenuPresenter : IContextualMenuPresenter
{
    private readonly EnrolledView<IContextualMenuView> _view;

    public ContextualMenuPresenter(
        IApplication application,
        Func<Task<ContextualMenuState>> getState,
        ContextualMenuActions actions,
        ITranslatedStringsResolver translatedStringsResolver,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IContextualMenuView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(async () =>
        {
            var items = Items(await getState(), translatedStringsResolver.Resolve<IContextualMenuStrings>());
            await _view.Show(view => view.Initialize(application, items));
        });
        OnStartApplication = presenterActionFactory.Create(actions.Start);
        OnRestartApplication = presenterActionFactory.Create(actions.Restart);
        OnStopApplication = presenterActionFactory.Create(actions.Stop);
        OnStartDiagnostic = presenterActionFactory.Create(actions.Start);
        OnToggleFavorite = presenterActionFactory.Create(actions.ToggleFavorite);
        OnOpenInbox = presenterActionFactory.Create(actions.OpenInbox);
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction OnStartApplication { get; }
    public PresenterAction OnRestartApplication { get; }
    public PresenterAction OnStopApplication { get; }
    public PresenterAction OnStartDiagnostic { get; }
    public PresenterAction OnToggleFavorite { get; }
    public PresenterAction OnOpenInbox { get; }

    public Unenroller Enrol(IContextualMenuView view) => _view.Enrol(view, _ => { });

    private static List<ContextualMenuItem> Items(ContextualMenuState state, IContextualMenuStrings strings)
    {
        List<ContextualMenuItem> items = state.IsInbox
            ? [new(ContextualMenuItemType.OpenInbox, strings.OpenInbox)]
            : state.IsRunning
                ? [new(ContextualMenuItemType.Start, strings.Continue), new(ContextualMenuItemType.Restart, strings.Restart), new(ContextualMenuItemType.Stop, strings.Stop)]
                : [new(ContextualMenuItemType.Start, strings.Start)];
        items.Add(new(ContextualMenuItemType.FavoriteToggle, state.IsFavorite ? strings.RemoveFavorite : strings.AddFavorite));
        return items;
    }
}
