/*
 * Shows message, question, item-choice and basic-authentication dialogs through MudBlazor's
 * IDialogService. Each method fills DialogParameters whose keys name parameters of the matching
 * dialog component, then starts ShowAsync without awaiting it. The caller therefore returns at
 * once, and any answer arrives later through the callbacks it passed in.
 */
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Pages.Dialogs;

namespace Client.Web.Component.Shared;

public class DialogViewer(IDialogService dialogService) : IDialogViewer
{
    public void ShowMessageDialog(string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation)
    {
        // A null continuation becomes an explicit empty Maybe, so the dialog always gets a value.
        // An empty title makes ShowInformationDialog hide the header.
        ShowInformationDialog(string.Empty, message, detailText, continuation ?? Actually.No<IStartableCommand>());
    }

    public void ShowInformationDialog(string title, string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation)
    {
        var parameters = new DialogParameters {
            { "Message", message },
            { "DetailText", detailText.TryGetValue(out var txt) && txt == message ? Actually.No<string>() : detailText },
            { "Continuation", continuation },
            { "CustomStyle", "z-index: 2001;" }
        };
        // The header is hidden only for a null or empty title.
        var options = new DialogOptions { NoHeader = string.IsNullOrEmpty(title) };

        // The discard keeps the call fire-and-forget, so failures in the returned task are not
        // observed here.
        _ = dialogService.ShowAsync<MessageDialog>(title, parameters, options);
    }

    public void ShowQuestionDialog(string title, string message, bool cancelable, string positiveText, string negativeText, Action onPositiveAction, Action onNegativeAction, bool setCancelAction = true)
    {
        var parameters = new DialogParameters
        {
            { "Message", message },
            { "PositiveText", positiveText },
            { "NegativeText", negativeText },
            { "PositiveAction", onPositiveAction },
            { "NegativeAction", onNegativeAction },
            { "Cancelable", cancelable },
            { "SetCancelAction", setCancelAction },
            { "CustomStyle", "z-index: 2001;" }
        };

        // When the dialog is not cancelable, neither a backdrop click nor the Escape key closes
        // it, and the user must choose one of the two actions.
        var options = new DialogOptions
        {
            BackdropClick = cancelable,
            CloseOnEscapeKey = cancelable
        };

        _ = dialogService.ShowAsync<QuestionDialog>(title, parameters, options);
    }

    public void ShowItemQuestionDialog(string title, bool cancelable, string[] items, Action<int> onItemSelectedAction)
    {
        var parameters = new DialogParameters
        {   
            { "Items", items },
            { "ItemSelectedAction", onItemSelectedAction }
        };

        // Only backdrop closing depends on cancelable here, and the Escape key keeps the MudBlazor
        // default.
        var options = new DialogOptions
        {
            BackdropClick = cancelable
        };

        _ = dialogService.ShowAsync<ItemQuestionDialog>(title, parameters, options);
    }

    public void ShowBasicAuthenticationDialog(BasicAuthDialogParameters parameters, Action<string, string> onSubmit, Action onCancel)
    {
        var dialogParams = new DialogParameters
        {
            { "Parameters", parameters },
            { "LoginAction", onSubmit },
            { "CancelAction", onCancel },
            { "CustomStyle", "z-index: 2001;" }
        };

        // A backdrop click never closes the login dialog, so it ends only through the submit or
        // cancel callback.
        var options = new DialogOptions { BackdropClick = false };

        _ = dialogService.ShowAsync<BasicAuthenticationDialog>(parameters.Title, dialogParams, options);
    }
}
