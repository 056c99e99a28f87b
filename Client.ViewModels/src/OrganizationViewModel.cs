/*
 * Holds the organization list for a selection screen. Selection, search and log-out are forwarded
 * to the presenter, which sends back the list, search results and logo loading progress. The
 * collection starts empty and is replaced whole each time the presenter supplies one, after which
 * a notification for OrganizationCollection is raised. IsLogoLoadingComplete is announced only
 * when its value flips. Moves to the environment selector or the home view are raised as events.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class OrganizationViewModel : ViewPresenterModel<IOrganizationView, IOrganizationViewPresenter>,
                                     IOrganizationView
{
    /// <summary>
    /// Starts as an empty maybe, so bindings see no collection before Started.
    /// </summary>
    public IMaybe<OrganizationCollection> OrganizationCollection { get; private set; } = Actually.No<OrganizationCollection>();
    public OrganizationViewModel(IOrganizationViewPresenter presenter) : base(presenter,
        initialize: () => presenter.OnInitialize.Start())
    {
    }

    public bool IsSearchable { get; private set; }

    /// <summary>
    /// The public setter raises no notification. Started and OnLogoChanged compare the value first
    /// and announce it themselves.
    /// </summary>
    public bool IsLogoLoadingComplete
    {
        get;
        set;
    }

    public void OnOrganizationSelected(OrganizationId id)
    {
        Presenter.OnOrganizationSelected.Start(id);
    }

    public void OnOrganizationSearch(string searchText)
    {
        Presenter.OnSearch.Start(searchText);
    }

    public void OnLogOut()
    {
        Presenter.OnLogOut.Start();
    }

    public void Started(OrganizationCollection organizationCollection, bool isLoadingComplete)
    {
        OrganizationCollection = organizationCollection.ToSome();
        IsSearchable = organizationCollection.IsSearchable;

        // The flag is announced only on a real change: false to true raises a notification, true
        // to true does not.
        if (isLoadingComplete != IsLogoLoadingComplete)
        {
            IsLogoLoadingComplete = isLoadingComplete;
            RaisePropertyChanged(nameof(IsLogoLoadingComplete));
        }
        
        RaisePropertyChanged(nameof(OrganizationCollection));
    }

    public event EventHandler<OrganizationId>? TransitionedToEnvironmentSelector;

    public void TransitionToEnvironmentSelector(OrganizationId organizationId)
    {
        TransitionedToEnvironmentSelector?.Invoke(this, organizationId);
    }

    public event EventHandler? TransitionedToHomeView;

    public void TransitionToHomeView()
    {
        TransitionedToHomeView?.Invoke(this, EventArgs.Empty);
    }

    public void TransitionToLoginView()
    {
    }

    public void UpdateLoadingStatus(bool loading)
    {
        SetLoadMaskBusyness(loading);
    }

    public void SearchResult(OrganizationCollection organizationCollection, string text)
    {
        OrganizationCollection = organizationCollection.ToSome();
        // The notification names OrganizationCollection, so a view bound to
        // OrganizationCollection is told of the new results.
        RaisePropertyChanged(nameof(OrganizationCollection));
    }

    public void OnLogoChanged(OrganizationId organizationId, bool isLoadingComplete)
    {
        // Raised on every logo change, so the view re-reads the collection even when the
        // completion flag stays the same.
        RaisePropertyChanged(nameof(OrganizationCollection));
        
        if (isLoadingComplete != IsLogoLoadingComplete)
        {
            IsLogoLoadingComplete = isLoadingComplete;
            RaisePropertyChanged(nameof(IsLogoLoadingComplete));
        }
    }
}
