using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// An inbox's card: the app card with the inbox's number of tasks, or the failure text when the
/// inbox could not be loaded. Its contextual menu is always there.
/// </summary>
public partial class ApplicationInboxCard
{
    [Parameter] public int Amount { get; set; }
    [Parameter] public bool FailedDuringLoading { get; set; }
    [Parameter] public string InboxFailLoadText { get; set; } = string.Empty;

    protected override void OnParametersSet()
    {
        HasContextualClick = true;
        base.OnParametersSet();
    }

    protected override RenderFragment Details => builder =>
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.caption);
        builder.AddComponentParameter(2, "Class", FailedDuringLoading ? "applicationErrorIcon" : "workflowCardInboxAmountDesktop");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, FailedDuringLoading ? InboxFailLoadText : Amount.ToString())));
        builder.CloseComponent();
    };
}
