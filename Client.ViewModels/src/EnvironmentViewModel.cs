/*
 * Lists environments for selection and search: SelectEnvironment, OnEnvironmentSearch and OnLogOut
 * start presenter actions, while Initialize and SearchResults replace the displayed collection and
 * the transition methods raise navigation events. EnvironmentCollection is an empty maybe until
 * Initialize or SearchResults supplies one.
 */
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class EnvironmentViewModel :
    ViewPresenterModel<IEnvironmentView, IEnvironmentViewPresenter>,
    IEnvironmentView
{
    public event EventHandler? TransitionedToOrganizationSelectorView;

    public EnvironmentViewModel(IEnvironmentViewPresenter presenter) : base(presenter,
        () =>
            presenter.OnInitialize.Start())
    {
    }

    public IMaybe<EnvironmentCollection>
        EnvironmentCollection { get; private set; } = Actually.No<EnvironmentCollection>();

    public bool IsSearchable { get; private set; }
    public bool HasManyOrganizations { get; private set; }

    public void SelectEnvironment(EnvironmentId id)
    {
        Presenter.OnEnvironmentSelected.Start(id);
    }

    public void OnEnvironmentSearch(string searchText)
    {
        Presenter.OnSearch.Start(searchText);
    }

    public void OnLogOut()
    {
        Presenter.OnLogOut.Start();
    }

    public void Initialize(EnvironmentCollection environmentCollection)
    {
        // The two flags are copied before the single notification, which names only
        // EnvironmentCollection.
        EnvironmentCollection = environmentCollection.ToSome();
        IsSearchable = environmentCollection.IsSearchable;
        HasManyOrganizations = environmentCollection.HasMultipleOrganizations;
        RaisePropertyChanged(nameof(EnvironmentCollection));
    }

    public void TransitionToOrganizationSelectorView()
    {
        TransitionedToOrganizationSelectorView?.Invoke(this, EventArgs.Empty);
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
        // Loading state drives the base class's load mask rather than a property of this class.
        SetLoadMaskBusyness(loading);
    }

    public void SearchResults(EnvironmentCollection environmentCollection, string text)
    {
        // Search results replace the collection but leave IsSearchable and HasManyOrganizations as
        // Initialize set them.
        EnvironmentCollection = environmentCollection.ToSome();
        RaisePropertyChanged(nameof(EnvironmentCollection));
    }
}
