/*
 * A dialog for editing a script before a diagnostic run starts, backed by a ScriptViewModel that
 * the view injector builds from StartInfo. The component subscribes to the view model's property,
 * transition and close events when it is wired up, and unsubscribes in Dispose. Editor text is
 * kept locally in _scriptValue and passed to the view model's cache on each change. When the view
 * model reports a transition to execution, the dialog stores the execution start info, navigates
 * to the execution and closes itself. Escape, when key events reach it, quits the view model and
 * closes the dialog.
 */
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Interfaces;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public partial class ScriptDialog : PresenterViewComponentBase<ScriptViewModel, IScriptView, IScriptPresenter>, IKeyListener
{
    [Inject]
    private MonacoScriptHelper MonacoScriptHelper { get; set; }

    [Inject]
    private IViewInjector ViewInjector { get; set; }

    [Inject]
    private INavigationManager NavigationManager { get; set; }

    [Inject]
    private KeyEventService KeyEventService { get; set; }

    /// <summary>
    /// Set on first render and used in Dispose to disconnect only a registration that was actually
    /// made.
    /// </summary>
    private Guid? _connectionId;

    /// <summary>MudBlazor dialogs</summary>
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    [EditorRequired]
    public DiagnosticStartInfo StartInfo { get; set; }

    /// <summary>
    /// Local copy of the editor text; null until the user edits or the view model initializes or
    /// resets the script.
    /// </summary>
    private string _scriptValue;


    /// <summary>
    /// Registers the editor theme before the script editor is used.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await MonacoScriptHelper.AddFlowScriptTheme();
    }

    /// <summary>
    /// Subscriptions made here are removed in Dispose so the view model stops calling back into a
    /// disposed component.
    /// </summary>
    protected override void BeforeEnrolConfiguration()
    {
        ComponentViewModel.PropertyChanged += OnPropertyChange;
        ComponentViewModel.TransitionedToExecutionView += OnTransitionToExecution;
        ComponentViewModel.CloseDialog += OnCloseView;
    }
    protected override ScriptViewModel ResolveViewModel()
    {
        return ViewInjector.CreateScriptViewModel( StartInfo);
    }

    /// <summary>
    /// The close event may be raised outside the renderer's context, so Cancel is dispatched
    /// through InvokeAsync.
    /// </summary>
    private void OnCloseView(object sender, EventArgs e)
    {
        _ = InvokeAsync(Cancel);
    }

    private async void OnTransitionToExecution(object b, TransitionedToExecutionViewEventArgs e)
    {
        await InvokeAsync(() =>
        {
            // The start info is stored before navigating so the execution page can read it when it
            // loads.
            ViewInjector.SetExecutionStartInfo(new ElbeRix.Flow.Client.Presenter.Execution.ExecutionStartInfo(e.ExecutionId, e.InboxAppReference));
            NavigationManager.NavigateToExecution(e.ExecutionId);
        });
        MudDialog.Close(DialogResult.Ok(true));
    }

    private bool HasInvalidScript
    {
        get
        {
            // Without a type checker the script never counts as invalid; with one but no text at
            // all, it always does.
            if (ComponentViewModel.TypeChecker != null)
            {
                if (_scriptValue != null || ComponentViewModel.Script != null)
                {
                    // Prefers the local editor text over the view model's script; for example,
                    // with _scriptValue null and Script set, Script is the text that gets checked.
                    return !ComponentViewModel.TypeChecker.IsValid(_scriptValue ?? ComponentViewModel.Script!);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Each edit updates the local text and hands it to the view model's cache.
    /// </summary>
    private void OnScriptChanged(string value)
    {
        _scriptValue = value;
        ComponentViewModel.OnCache(value);
    }

    private async void OnPropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // After a reset or initialization the local text is resynchronized from the view model,
        // discarding edits.
        if (e.PropertyName is nameof(ScriptViewModel.OnScriptReset) or nameof(ScriptViewModel.Initialize))
        {
            _scriptValue = ComponentViewModel.Script;
        }

        // Only initialization refreshes the surrounding dialog instance as well.
        if (e.PropertyName is nameof(ScriptViewModel.Initialize))
        {
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        }

        // Rerenders through InvokeAsync because the event may come from outside the renderer's
        // synchronization context.
        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _connectionId = KeyEventService.Connect(this, KeyCodes.KeyDown);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    public  ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat)
        {
            return  new ValueTask<bool>(true);
        }

        // Escape works regardless of any setting and also quits the view model, unlike the Cancel
        // path.
        if (args.Key == "Escape")
        {
            CloseDialog();
        }
        
        return  new ValueTask<bool>(true);
    }


    /// <summary>
    /// An empty or null local text falls back to the view model's script, so an untouched editor
    /// starts with the original script.
    /// </summary>
    private void Ok()
    {
        ComponentViewModel.StartApplicationWithScript(string.IsNullOrEmpty(_scriptValue) ? ComponentViewModel.Script! : _scriptValue);
    }

    private void CloseDialog()
    {
        ComponentViewModel.Quit();
        Cancel();
    }

    /// <summary>
    /// Closes with an Ok(true) result, the same result used after a transition to execution.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Close(DialogResult.Ok(true));
    }

    private void Reset()
    {
        ComponentViewModel.Reset();
    }

    /// <summary>
    /// The key service is disconnected and all three event handlers are detached before the base
    /// class disposes.
    /// </summary>
    public override void Dispose()
    {
        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
        ComponentViewModel.PropertyChanged -= OnPropertyChange;
        ComponentViewModel.TransitionedToExecutionView -= OnTransitionToExecution;
        ComponentViewModel.CloseDialog -= OnCloseView;
        base.Dispose();
    }
}
