using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Scripting;

public interface IScriptPresenter : IViewPresenter<IScriptView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnExecute { get; }
    PresenterAction<string> OnCache { get; }
    PresenterAction OnQuit { get; }
    PresenterAction OnReset { get; }
}

public interface IScriptView
{
    void Initialize(string title, string script, IScriptTypeChecker scriptTypeChecker);
    void OnScriptReset(string script);
    void OnTransitionToExecution(ExecutionId executionId);
    void CloseScriptView();
    void SetBusyness(bool status);
}

/// <summary>
/// Tells whether a FlowScript text is well typed.
/// </summary>
public interface IScriptTypeChecker
{
    bool IsValid(string script);
    IEnumerable<ScriptErrorMessage> Check(string source);
    IEnumerable<ScriptSuggestion> GetHints(string source, int offset);
}

/// <summary>
/// A fault the type checker found in a script, from Start for Length characters.
/// </summary>
public record ScriptErrorMessage(int Start, int Length, string Message);

/// <summary>
/// A completion the editor may offer at a place in a script.
/// </summary>
public record ScriptSuggestion(string Label, string InsertText);
