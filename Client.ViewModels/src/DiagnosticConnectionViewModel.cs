/*
 * Backs a diagnostic connection screen that can be told to move to another view. Each TransitionTo
 * method only raises the matching event and leaves navigation to subscribers, and UpdateBusyness
 * drives the base class's load mask. Initialization is handed to the base as a callback that
 * starts the presenter's initialize action.
 */
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.ViewModels;

public class DiagnosticConnectionViewModel :
    ViewPresenterModel<IDiagnosticConnectionView, IDiagnosticConnectionPresenter>,
    IDiagnosticConnectionView
{
    public DiagnosticConnectionViewModel(IDiagnosticConnectionPresenter presenter) : base(presenter,
        () =>
            presenter.OnInitialize.Start())
    {
    }

    public event EventHandler<ExecutionId>? OnTransitionToExecutionView;
    public event EventHandler<InboxTransition>? OnTransitionToInboxView;
    public event EventHandler<NavAppExecutionStartParameters>? OnTransitionToNavAppExecutionView;
    public event EventHandler<DiagnosticStartInfo>? OnTransitionToScriptView;

    public void TransitionToExecutionView(ExecutionId executionId)
    {
        // Without a subscriber, the null-conditional call drops the transition silently.
        OnTransitionToExecutionView?.Invoke(this, executionId);
    }

    /// <summary>
    /// The two arguments are packed into one NavAppExecutionStartParameters because the event
    /// carries a single payload.
    /// </summary>
    public void TransitionToNavAppExecutionView(AppVersionReference appVersionReference,
        ApplicationPackageId applicationPackageId)
    {
        OnTransitionToNavAppExecutionView?.Invoke(this,
            new NavAppExecutionStartParameters(appVersionReference, applicationPackageId));
    }

    public void TransitionToInboxView(InboxTransition inboxTransition)
    {
        OnTransitionToInboxView?.Invoke(this, inboxTransition);
    }

    public void TransitionToScriptView(DiagnosticStartInfo startInfo)
    {
        OnTransitionToScriptView?.Invoke(this, startInfo);
    }

    public void UpdateBusyness(bool isBusy)
    {
        SetLoadMaskBusyness(isBusy);
    }
}
