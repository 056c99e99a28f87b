/*
 * Offers file resize modes and reports the chosen one through ResizeAction before closing with an
 * OK result. The negative choice cancels without calling it.
 */
namespace Client.Web.Component.Shared.Pages.Dialogs;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

public partial class SizeDecisionDialog : ComponentBase
{
    [CascadingParameter]
    private MudBlazor.IMudDialogInstance MudDialog { get; set; }

    [Parameter, EditorRequired]
    public Action<FileSizeMode> ResizeAction { get; set; }

    [Parameter]
    public IResizeStrings Strings { get; set; }

    private void Negative()
    {
        MudDialog.Cancel();
    }

    private void ResizeOption(FileSizeMode mode)
    {
        // The callback runs before the dialog closes, and a null callback is skipped.
        ResizeAction?.Invoke(mode);
        MudDialog.Close(DialogResult.Ok(true));
    }
}
