/*
 * Shows a list of item texts as a question; choosing one passes its index to ItemSelectedAction,
 * then closes the dialog with an Ok result.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public partial class ItemQuestionDialog
{
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = default!;

    void SelectItem(int index)
    {
        ItemSelectedAction?.Invoke(index);
        MudDialog.Close(DialogResult.Ok(true));
    }

    [Parameter] public string[] Items { get; set; } = Array.Empty<string>();
    [Parameter] public Action<int>? ItemSelectedAction { get; set; }
}
