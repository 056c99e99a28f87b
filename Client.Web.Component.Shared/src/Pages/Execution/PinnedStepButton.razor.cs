/*
 * Button for a pinned step. A click does not run the command itself but passes it to the parent's
 * OpenPinnedStep callback. IsMobile picks the CSS class of the icon container.
 */
using System;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Flow.Client.Presenter.Execution;

namespace Client.Web.Component.Shared.Pages.Execution;

public partial class PinnedStepButton : ComponentBase
{
    [Parameter, EditorRequired]
    public EventCallback<Action> OpenPinnedStep { get; set; }

    /// <summary>
    /// Passed through unchanged; the parent's callback decides whether and when to invoke it.
    /// </summary>
    [Parameter, EditorRequired]
    public Action OpenPinnedStepCommand { get; set; } = default!;

    [Parameter, EditorRequired]
    public int IconSize { get; set; }

    [Parameter, EditorRequired]
    public PinnedStepId PinnedStepId { get; set; } = default!;

    [Parameter, EditorRequired]
    public bool IsMobile { get; set; }

    [Parameter, EditorRequired]
    public string PinnedStepIcon { get; set; } = string.Empty;

    [Parameter, EditorRequired]
    public string Style { get; set; } = string.Empty;

    private void OnPinnedStepClick()
    {
        OpenPinnedStep.InvokeAsync(OpenPinnedStepCommand);
    }

    public string GetPinnedIconContainerStyle()
    {
        // Returns a CSS class name, not inline style.
        return IsMobile ? "pinnedIconContainerMobile" : "pinnedIconContainerDesktop";
    }
}
