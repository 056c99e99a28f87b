/*
 * Collects a username and password in a MudBlazor dialog and hands them to the caller's
 * LoginAction. CancelAction is called instead when the user cancels or clicks the backdrop.
 * Labels, button texts and an optional default username come from Parameters. Login and Cancel
 * share one lock-guarded flag, so only the first of them to run takes effect and later clicks
 * return without calling back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared;
using System;
using System.Threading;
using MudBlazor.Interfaces;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public class BasicAuthenticationDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] [EditorRequired] public Action<string, string> LoginAction { get; set; } = null!;
    [Parameter] [EditorRequired] public Action CancelAction { get; set; } = null!;

    [Parameter] [EditorRequired] public BasicAuthDialogParameters Parameters { get; set; } = null!;

    [Parameter] public string CustomStyle { get; set; } = "";
    private string _username = "";
    private string _password = "";
    /// <summary>
    /// Set by whichever of Login or Cancel runs first and never reset, so the dialog reports
    /// exactly one outcome.
    /// </summary>
    private bool _authenticating;
    /// <summary>
    /// Guards the check-and-set of _authenticating so two handlers cannot both pass the check.
    /// </summary>
    private readonly Lock _lock = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        // A backdrop click goes through the same guarded Cancel path as the cancel button.
        builder.AddComponentParameter(2, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
        builder.AddComponentParameter(3, "Class", "dialogContentContainer");
        builder.AddComponentParameter(4, "ContentClass", "dialogContentPadding");
        builder.AddComponentParameter(5, "Style", CustomStyle);
        builder.AddAttribute(6, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(7);
            content.AddComponentParameter(8, "Label", Parameters.UsernameLabel);
            content.AddComponentParameter(9, "Variant", Variant.Outlined);
            // Immediate pushes every keystroke through ValueChanged, so the fields hold the
            // current text when Login reads them.
            content.AddComponentParameter(10, "Immediate", true);
            content.AddComponentParameter(11, "Class", "mb-4");
            content.AddComponentParameter(12, "Value", _username);
            // Two-way binding: the typed value is stored here and fed back as Value on the next
            // render.
            content.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _username = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(14);
            content.AddComponentParameter(15, "Label", Parameters.PasswordLabel);
            content.AddComponentParameter(16, "Variant", Variant.Outlined);
            content.AddComponentParameter(17, "InputType", InputType.Password);
            content.AddComponentParameter(18, "Immediate", true);
            content.AddComponentParameter(19, "Value", _password);
            content.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _password = value));
            content.CloseComponent();
        }));
        builder.AddAttribute(21, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(22);
            actions.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Login)));
            actions.AddComponentParameter(24, "Variant", Variant.Filled);
            actions.AddComponentParameter(25, "Color", Color.Primary);
            actions.AddAttribute(26, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(27, Parameters.SubmitText);
            }));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(28);
            actions.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
            actions.AddComponentParameter(30, "Variant", Variant.Outlined);
            actions.AddComponentParameter(31, "Color", Color.Primary);
            actions.AddAttribute(32, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(33, Parameters.CancelText);
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // A null, empty or whitespace-only default leaves the username field blank.
        if (!string.IsNullOrWhiteSpace(Parameters.DefaultUsername))
            _username = Parameters.DefaultUsername;
    }

    private void Login()
    {
        // The scope releases the lock when the method returns, including on the early return.
        using var _ = _lock.EnterScope();
        if (_authenticating)
            return;

        _authenticating = true;
        // Passes the values exactly as typed, including empty strings when a field was left blank.
        LoginAction?.Invoke(_username, _password);
        // Closes with Ok while Cancel uses MudDialog.Cancel, so a caller awaiting the dialog
        // result can tell login from cancel.
        MudDialog.Close(DialogResult.Ok(true));
    }

    private void Cancel()
    {
        using var _ = _lock.EnterScope();
        if (_authenticating)
            return;

        _authenticating = true;
        CancelAction?.Invoke();
        MudDialog.Cancel();
    }
}
