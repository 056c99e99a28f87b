/*
 * Presenter and view contracts for choosing an organisation. The view passes searches, a selection
 * and sign-out to the presenter. It is given the collection, search results, the loading status
 * and logo changes, and moves on to the environment selector or home.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Org;

public interface IOrganizationViewPresenter : IViewPresenter<IOrganizationView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnSearch { get; }
    PresenterAction<OrganizationId> OnOrganizationSelected { get; }
    PresenterAction OnLogOut { get; }
}

public interface IOrganizationView : IView
{
    void Started(OrganizationCollection organizationCollection, bool isLoadingComplete);
    void TransitionToEnvironmentSelector(OrganizationId organizationId);
    void TransitionToHomeView();
    void UpdateLoadingStatus(bool loading);
    void SearchResult(OrganizationCollection organizationCollection, string text);
    void OnLogoChanged(OrganizationId organizationId, bool isLoadingComplete);
}
