/*
 * Backs a search screen. Search records the latest query and forwards it with an optional package
 * filter. SearchResult accepts results only when they belong to that query, so late replies to
 * older queries are dropped. Initialize fills SearchResults with recent applications before any
 * search. Starting apps, opening inboxes and context menus go to the presenter. Navigation and
 * menu opening come back as events. The context menu view model is built here from the presenter
 * and the stored translation resolver.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class SearchViewModel : ViewPresenterModel<ISearchView, ISearchViewPresenter>, ISearchView
{
    /// <summary>
    /// Kept so that each context menu opened later gets the same string resolver.
    /// </summary>
    private readonly SingleTranslationResolver<IContextualMenuStrings> _contextualMenuStrings;

    public SearchViewModel(ISearchViewPresenter presenter, SingleTranslationResolver<ISearchViewStrings> searchViewStrings,
        SingleTranslationResolver<IContextualMenuStrings> contextualMenuStrings) : base(presenter, Fun.Nop)
    {
        SearchViewStrings = searchViewStrings;
        _contextualMenuStrings = contextualMenuStrings;
    }
    /// <summary>
    /// Null until the first Search. A string never equals null, so every reply is ignored before
    /// then.
    /// </summary>
    private string? _latestSearchText;

    public void Search(string? searchText, ApplicationPackageId? applicationPackageId)
    {
        // Null becomes empty, so the stored text and the text sent match the reply's input.
        // Example: Search(null) stores and sends "".
        searchText ??= string.Empty;
        _latestSearchText = searchText;
        Presenter.OnSearch.Start(searchText, applicationPackageId);
    }

    public void StartApplication(StartApplicationParameters parameters)
    {
        Presenter.OnStartApplication.Start(parameters);
    }

    public void OpenInbox(AppId appId)
    {
        Presenter.OnOpenInbox.Start(appId);
    }

    public void OpenContextualMenu(OpenSearchContextMenuParameters parameters)
    {
        // The parameters are split into a SearchResultApp, made of package and app ids, and the
        // architecture type.
        Presenter.OnOpenContextualMenu.Start(new SearchResultApp(parameters.ApplicationPackageId, parameters.AppId), parameters.ArchitectureType);
    }

    public SingleTranslationResolver<ISearchViewStrings> SearchViewStrings { get; }

    public IReadOnlyCollection<SearchResult>? SearchResults { get; private set; }

    public event EventHandler<ContextualMenuOpenViewEventArgs>? ContextualOpened;

    public event EventHandler<EventArgs>? TransitionedToLoginView;

    public void Initialize(IReadOnlyList<SearchResult> recentApplications)
    {
        // Recent applications are shown without any check of the search text.
        SearchResults = recentApplications;
        RaisePropertyChanged(nameof(SearchResults));
    }

    public void SearchResult(IReadOnlyList<SearchResult> searchResults, string inputText)
    {
        // Observable returns results for previous searches, which may be obsolete
        if (inputText.Equals(_latestSearchText, StringComparison.Ordinal))
        {
            SearchResults = searchResults;
            RaisePropertyChanged(nameof(SearchResults));
        }
    }

    /// <summary>
    /// An explicit interface implementation, so it can be called only through an IView reference.
    /// </summary>
    void IView.TransitionToLoginView()
    {
        TransitionedToLoginView?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<TransitionedToExecutionViewEventArgs>? TransitionedToExecutionView;

    public void TransitionToExecution(ExecutionId executionId)
    {
        TransitionedToExecutionView?.Invoke(this, new TransitionedToExecutionViewEventArgs(executionId));
    }

    public event EventHandler<NavAppExecutionStartParameters>? TransitionedToNavAppExecutionView;

    public void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters)
    {
        TransitionedToNavAppExecutionView?.Invoke(this, startParameters);
    }

    public event EventHandler<TransitionedToInboxViewEventArgs>? TransitionedToInboxView;

    public void TransitionToInboxView(InboxTransition inboxTransition)
    {
        // No package id is attached to the inbox transition.
        TransitionedToInboxView?.Invoke(this,
            new TransitionedToInboxViewEventArgs(Actually.No<ApplicationPackageId>(), inboxTransition));
    }

    public event EventHandler<EventArgs>? RefreshedItems;

    public void RefreshItems()
    {
        RefreshedItems?.Invoke(this, EventArgs.Empty);
    }

    public void SetBusyness(bool isBusy)
    {
        SetLoadMaskBusyness(isBusy);
    }

    public void OpenContextualMenu(IContextualMenuPresenter presenter)
    {
        // A new ContextualMenuViewModel is built for every opening and passed to subscribers in
        // the event args.
        var eventArgs = new ContextualMenuOpenViewEventArgs(
            new ContextualMenuViewModel(presenter, _contextualMenuStrings));

        ContextualOpened?.Invoke(this, eventArgs);
    }
}
