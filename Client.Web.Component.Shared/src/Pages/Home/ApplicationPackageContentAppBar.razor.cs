/*
 * Code-behind for an app bar that builds a pluralised application-count label, navigates home and
 * hosts a search field whose open state switches its inline layout. Reload and refresh clicks are
 * forwarded to parent-supplied callbacks without awaiting them. Opening search clears home card
 * focus before focusing the field.
 */
using System;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Home.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Search;

namespace Client.Web.Component.Shared.Pages.Home;

public partial class ApplicationPackageContentAppBar : ComponentBase
{
    [Inject]
    private SingleTranslationResolver<ISearchViewStrings> SearchViewStrings { get; set; } = null!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;    

    [Inject]
    private IHomeViewCardFocusState CardFocusState { get; set; } = null!;

    [Parameter]
    public string ApplicationName { get; set; } = string.Empty;

    [Parameter]
    public int NumberOfApplications { get; set; }

    [Parameter]
    public bool IsLoadingInbox { get; set; }

    [Parameter]
    public EventCallback<Action> OnReloadAppPackage { get; set; }

    [Parameter]
    public EventCallback OnRefreshItems { get; set; }

    [Parameter]
    public EventCallback<ApplicationPackageId> OnApplicationPackageSelected { get; set; }

    [Parameter]
    public SearchViewModel SearchViewModel { get; set; } = null!;

    [Parameter]
    public ApplicationPackageId? ApplicationPackageId { get; set; }


    private ApplicationSearchField _applicationSearchField = null!;
    private string NumberOfAppsText => GetStringForApplications(NumberOfApplications);
    private bool _searchFieldOpen;

    private string GetStringForApplications(int amount)
    {
        // Amounts 2–4 use Applications, 5 and above ApplicationsOver5, and 0, 1 or negatives the
        // singular; e.g. 3 yields "3 " plus the Applications string.
        var applicationsText = amount switch
        {
            < 5 and > 1 => SearchViewStrings.Strings.Applications,
            >= 5 => SearchViewStrings.Strings.ApplicationsOver5,
            _ => SearchViewStrings.Strings.Application
        };
        // Prints NumberOfApplications, not amount; the two match for the only caller.
        return $"{NumberOfApplications} {applicationsText}";
    }

    private void OnSearchFieldOpen(bool searchFieldOpen)
    {
        _searchFieldOpen = searchFieldOpen;
    }

    private void NavigateToHomeView()
    {
        NavigationManager.NavigateToHome();
    }

    private void RefreshItems()
    {
        OnRefreshItems.InvokeAsync();
    }

    public void OpenSearchField()
    {
        // Card focus is cleared first; the null-conditional skips focusing while the field
        // reference is unassigned.
        CardFocusState.ChangeCardFocus(FocusableHomeViewCard.None);
        _applicationSearchField?.FocusSearchField();
        // Public and callable from outside, so a re-render is requested explicitly.
        StateHasChanged();
    }

    private void ReloadAppPackage()
    {
        // The parameterless overload passes a default (null) Action to the parent.
        OnReloadAppPackage.InvokeAsync();
    }

    private static string ApplicationPackageSearchFieldStyle(bool isSearchFieldOpen)
    {
        // Open, the field fills the bar's width; closed, margin-left auto pushes it to the right
        // within the flex row.
        return $"display: flex; align-items: center; {(isSearchFieldOpen ? "width: 100%" : "margin-left: auto")}";
    }
}
