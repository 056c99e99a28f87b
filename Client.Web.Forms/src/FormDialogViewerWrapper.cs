/*
 * Passes each dialog request on to a DialogViewer built over MudBlazor's IDialogService. Every
 * call goes through InvokeAsyncDispatcher, so the dialog is shown on the dispatcher's context and
 * not on the caller's thread. Message and information dialogs drop the detail text when it is the
 * same as the message.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using MudBlazor;
using Client.Web.Component.Shared;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Forms;

public class FormDialogViewerWrapper : IDialogViewer
{
    private readonly InvokeAsyncDispatcher _invokeAsyncDispatcher;
    private readonly DialogViewer _viewer;

    public FormDialogViewerWrapper(InvokeAsyncDispatcher invokeAsyncDispatcher, IDialogService dialogService)
    {
        _invokeAsyncDispatcher = invokeAsyncDispatcher;
        // The viewer is created here and belongs to this wrapper alone; every call is routed to
        // this one instance.
        _viewer = new DialogViewer(dialogService);
    }

    public void ShowMessageDialog(string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation)
    {
        _invokeAsyncDispatcher.InvokeAsync(() =>
        {
            // For example, message "Saved" with detail "Saved" shows no detail, while detail
            // "Saved to disk" is passed on unchanged, as is an empty detail.
            _viewer.ShowMessageDialog(message, detailText.TryGetValue(out var detail) && detail == message  ? Actually.No<string>() : detailText, continuation);
        });
    }


    public void ShowInformationDialog(string title, string message, IMaybe<string> detailText, IMaybe<IStartableCommand> continuation)
    {
        _invokeAsyncDispatcher.InvokeAsync(() =>
        {
            _viewer.ShowInformationDialog(title, message, detailText.TryGetValue(out var detail) && detail == message ? Actually.No<string>() : detailText, continuation);
        });
    }


    public void ShowQuestionDialog(string title, string message, bool cancelable, string positiveText, string negativeText,
        Action? onPositiveAction, Action? onNegativeAction, bool setCancelAction = true)
    {
        _invokeAsyncDispatcher.InvokeAsync(() =>
        {
            // Question, item and basic-authentication dialogs pass their arguments on unchanged,
            // and the callbacks run whenever the viewer calls them.
            _viewer.ShowQuestionDialog(title, message, cancelable, positiveText, negativeText, onPositiveAction, onNegativeAction, setCancelAction);
        });
    }

    public void ShowItemQuestionDialog(string title, bool cancelable, string[] items, Action<int> onItemSelectedAction)
    {
        _invokeAsyncDispatcher.InvokeAsync(() =>
        {
            _viewer.ShowItemQuestionDialog(title, cancelable, items, onItemSelectedAction);
        });
    }

    public void ShowBasicAuthenticationDialog(BasicAuthDialogParameters parameters, Action<string, string> onSubmit, Action onCancel)
    {
        _invokeAsyncDispatcher.InvokeAsync(() =>
        {
            _viewer.ShowBasicAuthenticationDialog(parameters, onSubmit, onCancel);
        });
    }
}
