/*
 * Holds the items of one contextual menu and turns item clicks into presenter actions. The
 * constructor enrols with the presenter but does not initialize, so InitializeAsync must be run to
 * start the presenter's initialize action. Initialize replaces Application and MenuItems together
 * and raises a notification for each.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;

namespace Client.ViewModels;

public class ContextualMenuViewModel : ViewModel, IContextualMenuView
{
    private readonly IContextualMenuPresenter _presenter;
    /// <summary>
    /// Starts empty so bindings see no items before Initialize runs.
    /// </summary>
    public IReadOnlyList<ContextualMenuItem> MenuItems { get; private set; } = new List<ContextualMenuItem>();

    public ContextualMenuViewModel(IContextualMenuPresenter presenter,
        SingleTranslationResolver<IContextualMenuStrings> contextualMenuStrings)
    {
        _presenter = presenter;
        ContextualMenuStrings = contextualMenuStrings;
        _presenter.Enrol(this);
    }

    public Task InitializeAsync()
    {
        // Returns the task from ExecuteAsync so the caller can await initialization, unlike the
        // Start calls used for clicks.
        return _presenter.OnInitialize.ExecuteAsync();
    }

    public IApplication? Application { get; private set; }
    public SingleTranslationResolver<IContextualMenuStrings> ContextualMenuStrings { get; }

    public void Click(ContextualMenuItemType type)
    {
        ContextualItemClicked(type);
    }

    public void Initialize(IApplication application, List<ContextualMenuItem> menuItems)
    {
        this.Application = application;
        MenuItems = menuItems;
        // Both properties are assigned before either notification, so a handler of the first
        // already sees the new values of both.
        RaisePropertyChanged(nameof(this.Application));
        RaisePropertyChanged(nameof(this.MenuItems));
    }

    private void ContextualItemClicked(ContextualMenuItemType type)
    {
        // Each menu item type maps to one presenter action; a value that matches no case does
        // nothing.
        switch (type)
        {
            case ContextualMenuItemType.Start:
                _presenter.OnStartApplication.Start();
                break;
            case ContextualMenuItemType.Restart:
                _presenter.OnRestartApplication.Start();
                break;
            case ContextualMenuItemType.Stop:
                _presenter.OnStopApplication.Start();
                break;
            case ContextualMenuItemType.Diagnostic:
                _presenter.OnStartDiagnostic.Start();
                break;
            case ContextualMenuItemType.FavoriteToggle:
                _presenter.OnToggleFavorite.Start();
                break;
            case ContextualMenuItemType.OpenInbox:
                _presenter.OnOpenInbox.Start();
                break;
        }
    }
}
