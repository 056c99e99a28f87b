/*
 * Drives Blazor navigation and keeps its own history of visited locations. Every NavigateTo method
 * builds a path, or a path plus an encoded query, and hands it to the private Navigate, which
 * raises a skip flag before navigating. The LocationChanged handler appends each new location to
 * the history, marks that navigation has happened and lowers the flag, so the flag is up only
 * between a navigation started here and its location change.
 */
using Client.Glossary;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.Web.Component.Shared.Misc;

public class ClientNavigationManager : INavigationManager
{
    public const string InboxIdQueryParamName = "inboxId";
    public const string InboxVersionQueryParamName = "inboxVersion";
    public const string InboxTransitionContextQueryParamName = "inboxContext";
    public const string AppVersionQueryParamName = "appVersion";
    public const string ApplicationPackageIdQueryParamName = "packageId";
    
    private readonly NavigationManager _navigationManager;
    private readonly IJSRuntime _jsRuntime;
    /// <summary>
    /// Holds visited absolute locations in order, with the last entry being the current one; only
    /// the LocationChanged handler adds entries.
    /// </summary>
    private readonly List<string> _stack = new List<string>();
    
    private bool _ignoreNextTransitionCheck = false;

    public bool HasNavigatedOnce { get; private set; }
    
    public ClientNavigationManager(NavigationManager navigationManager, IJSRuntime jsRuntime)
    {
        _navigationManager = navigationManager;
        _jsRuntime = jsRuntime;
        
        // This handler runs for every location change, including ones not started through this
        // class, so the history also records those.
        _navigationManager.LocationChanged += (_, args) =>
        {
            HasNavigatedOnce = true;
            _stack.Add(args.Location);
            ResetSkip();
        };
    }
    
    public void NavigateToExecution(ExecutionId executionId)
    {
        Navigate($"client/execution/{executionId}");
    }

    public void NavigateToLogin()
    {
        Navigate("client/login");
    }

    public void NavigateToOrganizations()
    {
        Navigate("client/organizations");
    }

    public void NavigateToEnvironments(OrganizationId organizationId)
    {
        Navigate($"client/environments/{organizationId}");
    }

    public void NavigateToAppPackage(ApplicationPackageId id)
    {
        Navigate($"client/applicationPackage/{id}");
    }

    public void NavigateToNavAppExecution(NavAppExecutionStartParameters startParameters)
    {
        string query = BuildQueryString(new[]
        {
            (AppVersionQueryParamName, startParameters.AppVersionReference.AppVersion.ToString()),
            (ApplicationPackageIdQueryParamName, startParameters.ApplicationPackageId.ToString()),
        });
        
        Navigate($"client/navAppExecution/{startParameters.AppVersionReference.AppId}?{query}");
    }
    
    private static string BuildQueryString(params (string Key, string Value)[] queryParameters)
    {
        // An empty parsed collection is used because its ToString URL-encodes and joins pairs,
        // e.g. (inboxId, "a b") and (inboxVersion, "2") give inboxId=a+b&inboxVersion=2.
        var query = System.Web.HttpUtility.ParseQueryString("");

        foreach (var (key, value) in queryParameters)
        {
            query.Add(key, value);
        }
        
        return query.ToString();
    }

    public void NavigateToWaiting()
    {
        Navigate("client/waiting");
    }

    public void NavigateToHome()
    {
        Navigate(string.Empty);
    }

    public void NavigateToPackageInbox(ApplicationPackageId applicationPackageId, InboxTransition transition)
    {
        string query = BuildQueryString((InboxIdQueryParamName, transition.Reference.AppId.ToString()),
            (InboxVersionQueryParamName, transition.Reference.AppVersion.ToString()),
            (InboxTransitionContextQueryParamName, ((int)transition.Context).ToString()));
        
        Navigate($"client/applicationPackage/{applicationPackageId}" + "?" + query);
    }
    
    public void NavigateToHomeInbox(InboxTransition transition)
    {
        string query = BuildQueryString((InboxIdQueryParamName, transition.Reference.AppId.ToString()),
            (InboxVersionQueryParamName, transition.Reference.AppVersion.ToString()),
            (InboxTransitionContextQueryParamName, ((int)transition.Context).ToString()));
        
        Navigate("?" + query);
    }

    private void Navigate(string path)
    {
        // One leading slash is dropped because BaseUri already ends with a slash, which avoids a
        // doubled slash in the path.
        if (path.StartsWith('/'))
        {
            path = path.Substring(1);
        }

        // The flag is raised before NavigateTo so that code running during the navigation sees it;
        // the LocationChanged handler clears it.
        _ignoreNextTransitionCheck = true;
        _navigationManager.NavigateTo(_navigationManager.BaseUri + path, forceLoad: false, replace: false);
    }
    
    public async Task OpenNewTab(string url)
    {
        await _jsRuntime.InvokeVoidAsync("openLink", url, "_blank");
    }

    public void Backwards()
    {
        // The last entry is the current location, so going back needs at least two. Example: [A,
        // B, C] removes C and B, leaving [A]; navigating to B makes the handler append B, giving
        // [A, B].
        if (_stack.Count > 1)
        {
            var previous = _stack[_stack.Count - 2];

            _stack.RemoveAt(_stack.Count - 1);
            _stack.RemoveAt(_stack.Count - 1);
            _ignoreNextTransitionCheck = true;
            _navigationManager.NavigateTo(previous, forceLoad: false, replace: false);
            return;
        }

        _ignoreNextTransitionCheck = true;
        // With one entry or none, the fallback is the base URI, and the history is left as it is.
        _navigationManager.NavigateTo(_navigationManager.BaseUri, forceLoad: false, replace: false);
    }

    public void ResetHistory()
    {
        _stack.Clear();
    }

    public bool SkipNextTransitionCheck()
    {
        return _ignoreNextTransitionCheck;
    }

    private void ResetSkip()
    {
        _ignoreNextTransitionCheck = false;
    }

    public List<string> GetHistory()
    {
        // This returns the live list, not a copy, so callers see later changes, and any change
        // they make alters this history.
        return _stack;
    }
}
