/*
 * Backs a script editing dialog. The presenter supplies the title, script text and a type checker
 * through Initialize, and new text through OnScriptReset. Execute, cache, quit and reset requests
 * go to presenter commands. Closing the dialog and moving to an execution are raised as events.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels;

public class ScriptViewModel : ViewPresenterModel<IScriptView, IScriptPresenter>, IScriptView
{
    /// <summary>
    /// The delegate starting OnInitialize is handed to the base constructor, not run here.
    /// </summary>
    public ScriptViewModel(IScriptPresenter presenter, IDialogStrings dialogStrings) : base(presenter,
        initialize: () => presenter.OnInitialize.Start())
    {
        DialogStrings = dialogStrings;
    }

    public IDialogStrings DialogStrings { get; }

    public string Script { get; private set; }

    public string Title { get; private set; }

    public IScriptTypeChecker TypeChecker { get; private set; }

    public void StartApplicationWithScript(string script)
    {
        // The text is passed as given. Script is updated only by the presenter's callbacks.
        Presenter.OnExecute.Start(script);        
    }

    public void OnCache(string script)
    {
        Presenter.OnCache.Start(script);        
    }

    public void Quit()
    {
        Presenter.OnQuit.Start();
    }

    public void Reset()
    {
        Presenter.OnReset.Start();
    }

    public event EventHandler<EventArgs>? CloseDialog;
    public event EventHandler<TransitionedToExecutionViewEventArgs>? TransitionedToExecutionView;

    public void Initialize(string title, string script, IScriptTypeChecker scriptTypeChecker)
    {
        Title = title;
        Script = script;
        TypeChecker = scriptTypeChecker;
        
        // The notification carries the name Initialize, not a property name. A view must listen
        // for that name to pick up Title, Script and TypeChecker together.
        RaisePropertyChanged(nameof(Initialize));
    }

    public void OnScriptReset(string script)
    {
        Script = script;
        // Announced under the name OnScriptReset, so only a view watching that name re-reads
        // Script.
        RaisePropertyChanged(nameof(OnScriptReset));
    }

    public void OnTransitionToExecution(ExecutionId executionId)
    {
        TransitionedToExecutionView?.Invoke(this, new TransitionedToExecutionViewEventArgs(executionId));
    }

    public void CloseScriptView()
    {
        CloseDialog?.Invoke(this, EventArgs.Empty);
    }

    public void SetBusyness(bool status)
    {
        SetLoadMaskBusyness(status);
    }
}
