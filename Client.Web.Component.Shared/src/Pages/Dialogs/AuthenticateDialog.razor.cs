/*
 * Asks the user to re-authenticate in a MudBlazor dialog with an authenticate button and a cancel
 * button, and reports the outcome through the completion source passed in by the caller.
 * CallAuthenticate runs the supplied login function and hands its result over. Cancel hands over a
 * failure carrying the user-canceled message. Either way the dialog closes with an Ok result, so
 * the caller learns what happened from the completion source rather than from the dialog result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor.Interfaces;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public class AuthenticateDialog : ComponentBase
{
    /// <summary>
    /// Set once a login starts and never cleared here; it disables both buttons and replaces the
    /// button label with a spinner and the authenticating text.
    /// </summary>
    private bool _processing = false;

    [CascadingParameter] public IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Invoked once per click of the authenticate button; its result, success or failure, is passed
    /// on unchanged.
    /// </summary>
    [Parameter] public Func<Task<IEither<OidcLoginResult, OidcLoginFailure>>> Authenticate { get; set; } = null!;

    [Parameter] public string CustomStyle { get; set; } = "";

    [Parameter] public IInteractiveAuthenticationStrings AuthenticationTranslations { get; set; } = null!;
    /// <summary>
    /// The caller awaits this task; whichever of CallAuthenticate or Cancel sets it first decides
    /// the outcome.
    /// </summary>
    [Parameter] public TaskCompletionSource<IEither<OidcLoginResult, OidcLoginFailure>> AuthenticateCompletionSource { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        // LastChild puts initial focus on the last focusable element, which is the cancel button.
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.LastChild);
        builder.AddComponentParameter(2, "Style", CustomStyle);
        builder.AddAttribute(3, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(4);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(6, AuthenticationTranslations.ReauthenticateMessage);
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(7, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(8);
            // Because the handler is async and bound to this component, Blazor re-renders once the
            // login first yields, which shows the spinner while it is awaited.
            actions.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CallAuthenticate)));
            actions.AddComponentParameter(10, "Variant", Variant.Filled);
            actions.AddComponentParameter(11, "Color", Color.Primary);
            actions.AddComponentParameter(12, "Disabled", _processing);
            actions.AddAttribute(13, "ChildContent", (RenderFragment)(button =>
            {
                // The early return keeps the plain label below from being rendered alongside the
                // spinner.
                if (_processing)
                {
                    button.OpenComponent<MudProgressCircular>(14);
                    button.AddComponentParameter(15, "Class", "ms-n1");
                    button.AddComponentParameter(16, "Size", Size.Small);
                    button.AddComponentParameter(17, "Indeterminate", true);
                    button.CloseComponent();
                    button.OpenComponent<MudText>(18);
                    button.AddComponentParameter(19, "Class", "ms-2");
                    button.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(21, AuthenticationTranslations.Authenticating);
                    }));
                    button.CloseComponent();
                    return;
                }

                button.OpenComponent<MudText>(22);
                button.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(24, AuthenticationTranslations.Reauthenticate);
                }));
                button.CloseComponent();
            }));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(25);
            actions.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
            actions.AddComponentParameter(27, "Variant", Variant.Outlined);
            actions.AddComponentParameter(28, "Color", Color.Primary);
            actions.AddComponentParameter(29, "Disabled", _processing);
            actions.AddAttribute(30, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(31, AuthenticationTranslations.Cancel);
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Runs once; the as-cast yields null when the dialog instance does not implement
        // IMudStateHasChanged, and then nothing happens.
        if (firstRender)
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
    }

    private async Task CallAuthenticate()
    {
        _processing = true;
        var result = await Authenticate.Invoke();
        // TrySetResult does not throw if the task is already completed; a later result is simply
        // dropped.
        AuthenticateCompletionSource.TrySetResult(result);
        MudDialog.Close(DialogResult.Ok(true));
    }

    private void Cancel()
    {
        // A null translation falls back to an empty message.
        AuthenticateCompletionSource.TrySetResult(new Either<OidcLoginResult, OidcLoginFailure>(new OidcLoginFailure(AuthenticationTranslations.UserCanceledReauthentication ?? "", true)));
        MudDialog.Close(DialogResult.Ok(true));
    }
}
