/*
 * Navigation contract for the client. It covers execution, waiting, login, home, inbox,
 * organization, environment, application package and nav app targets, most addressed by typed
 * identifiers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.Web.Component.Shared.Misc;

public interface INavigationManager
{
    public void NavigateToExecution(ExecutionId executionId);
    public void NavigateToWaiting();
    public void NavigateToLogin();
    public void NavigateToHome();
    public void NavigateToPackageInbox(ApplicationPackageId applicationPackageId, InboxTransition transition);
    public void NavigateToHomeInbox(InboxTransition transition);
    public void NavigateToOrganizations();
    public void NavigateToEnvironments(OrganizationId organizationId);
 
    public void NavigateToAppPackage(ApplicationPackageId id);
    public void NavigateToNavAppExecution(NavAppExecutionStartParameters startParameters);
    /// <summary>
    /// The remaining members open a URL in a new tab, step backwards, reset or read a history of
    /// strings, and report a transition check flag.
    /// </summary>
    Task OpenNewTab(string url);
    void Backwards();
    void ResetHistory();
    List<string> GetHistory();
    bool SkipNextTransitionCheck();
}
