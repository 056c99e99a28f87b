/*
 * A confirmation dialog that shows a message with positive and negative buttons and runs the
 * matching caller-supplied action before closing. A shared lock and a one-shot flag let only the
 * first of Positive, Negative or Dispose act, so a click, Escape key or teardown can't run two
 * actions. Escape presses arrive through the injected key service, which is registered after the
 * first render and released on disposal.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Interfaces;
using Client.Web.Component.Shared.Components;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public partial class QuestionDialog : ComponentBase, IKeyListener, IDisposable
{
    /// <summary>
    /// Guards _actionTaken so the check-and-set in Positive, Negative and Dispose happens as one
    /// step.
    /// </summary>
    private readonly Lock _lock = new();

    [Parameter] public string CustomStyle { get; set; } = "";

    [Inject]
    private KeyEventService KeyEventService { get; set; }

    /// <summary>
    /// Stays null until the first render registers with the key service, so Dispose disconnects
    /// only when a registration exists.
    /// </summary>
    private Guid? _connectionId;

    /// <summary>MudBlazor Dialogs</summary>
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; }
    [Parameter] public string Message { get; set; }
    [Parameter] public string NegativeText { get; set; }
    [Parameter] public string PositiveText { get; set; }
    [Parameter] public Action PositiveAction { get; set; }
    [Parameter] public Action NegativeAction { get; set; }
    [Parameter] public bool Cancelable { get; set; }
    [Parameter] public bool SetCancelAction { get; set; }

    /// <summary>
    /// One-shot flag: once set, later Positive, Negative or Dispose calls return without invoking
    /// anything.
    /// </summary>
    private bool _actionTaken;

    /// <summary>
    /// A null or empty Message adds the hideContent class, so the content area is hidden rather
    /// than shown blank.
    /// </summary>
    private string DialogContentClass()
    {
        return !string.IsNullOrEmpty(Message) ? "dialogContentContainer" : "hideContent dialogContentContainer";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Registration waits for the first render so the dialog is fully built before key events
        // can reach it.
        if (firstRender)
        {
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
            _connectionId = KeyEventService.Connect(this, KeyCodes.KeyDown);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Runs NegativeAction and then cancels the dialog, but only if no earlier path has already
    /// acted.
    /// </summary>
    private void Negative()
    {
        lock (_lock)
        {
            if (_actionTaken)
            {
                return;
            }
            _actionTaken = true;
            NegativeAction?.Invoke();
            MudDialog.Cancel();
        }
    }

    /// <summary>
    /// With SetCancelAction a backdrop click counts as a negative answer and runs NegativeAction.
    /// </summary>
    private void BackdropClick()
    {
        if (SetCancelAction)
        {
            Negative();
            return;
        }

        // Otherwise the dialog is cancelled without setting _actionTaken or running any action.
        MudDialog.Cancel();
    }

    private void Positive()
    {
        lock (_lock)
        {
            if (_actionTaken)
            {
                return;
            }
            _actionTaken = true;
            PositiveAction?.Invoke();
            MudDialog.Close(DialogResult.Ok(true));
        }
    }

    /// <summary>
    /// Returns a completed true in every case; held-down key repeats are skipped so one Escape
    /// press triggers Negative at most once.
    /// </summary>
    public  ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat)
        {
            return  new ValueTask<bool>(true);
        }

        if (args.Key == "Escape" && Cancelable)
        {
            Negative();
        }
        
        return  new ValueTask<bool>(true);
    }

    /// <summary>
    /// Disconnecting first stops further key events from reaching a component that is being torn
    /// down.
    /// </summary>
    public void Dispose()
    {
        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        // A dialog closed with no answer still reports a negative result when SetCancelAction is
        // set, unless an action already ran.
        lock (_lock)
        {
            if (_actionTaken)
            {
                return;
            }
            _actionTaken = true;
            if (SetCancelAction)
            {
                NegativeAction?.Invoke();
            }
        }
    }
}
