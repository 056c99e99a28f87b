/*
 * Shows a message dialog that may carry a continuation command. Escape, or an Enter first recorded
 * by HandleEnterKey and then seen by HandleKey, calls Cancel. Cancel starts the continuation once
 * and closes the dialog. If the dialog is disposed while the continuation is still pending,
 * Dispose starts it, so the continuation runs however the dialog goes away.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public partial class MessageDialog : IKeyListener, IDisposable
{
    [Inject] KeyEventService KeyEventService { get; set; } = null!;
    [Inject] IDialogStrings DialogStrings { get; set; } = null!;
    [CascadingParameter] IMudDialogInstance? MudDialog { get; set; }

    [Parameter] public string Message { get; set; } = string.Empty;
    [Parameter] public IMaybe<string> DetailText { get; set; } = Actually.No<string>();
    [Parameter] public IMaybe<IStartableCommand> Continuation { get; set; } = Actually.No<IStartableCommand>();
    [Parameter] public string CustomStyle { get; set; } = "";

    private readonly Lock _lock = new();
    private Guid? _connectionId;
    private bool _isEnterPressedDown;
    private string _descriptionStyling = "";

    protected override void OnParametersSet()
        => _descriptionStyling = MudDialog?.Options?.NoHeader ?? true ? "margin-top: 16px" : "";

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            (MudDialog as MudBlazor.Interfaces.IMudStateHasChanged)?.StateHasChanged();
            _connectionId = KeyEventService.Connect(this, KeyListenerOptions.RegisterEnterKey | KeyListenerOptions.RegisterEscapeKey);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public void HandleEnterKey(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
        {
            _isEnterPressedDown = true;
        }
    }

    public void HandleKey(KeyboardEventArgs args)
    {
        if (args.Repeat)
        {
            return;
        }

        // Enter closes the dialog only if HandleEnterKey recorded an Enter first, so an Enter
        // reaching HandleKey without that earlier press is ignored.
        if (args.Key == "Enter")
        {
            if (_isEnterPressedDown)
            {
                Cancel();
            }
        }
    }

    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat)
        {
            return ValueTask.FromResult(true);
        }

        if (args.Key == "Escape")
        {
            Cancel();
        }

        return ValueTask.FromResult(true);
    }

    private void Cancel()
    {
        using (_lock.EnterScope())
        {
            Continuation.IfSome(c =>
            {
                // Clearing Continuation under the lock before starting it keeps Dispose from
                // starting the same command a second time.
                Continuation = new None<IStartableCommand>();
                c.Start();
            });
        }

        MudDialog!.Close(DialogResult.Ok(true));
    }

    public void Dispose()
    {
        if (_connectionId is not null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        using (_lock.EnterScope())
        {
            Continuation.IfSome(c => c.Start());
        }
    }
}
