/*
 * Declares the diagnostic connection screen's contracts. The presenter only initializes. The view
 * shows whether it is busy and moves on to an execution, an app version run within a package, an
 * inbox, or the script view.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

public interface IDiagnosticConnectionPresenter : IViewPresenter<IDiagnosticConnectionView>
{
    PresenterAction OnInitialize { get; }
}

public interface IDiagnosticConnectionView
{
    void TransitionToExecutionView(ExecutionId executionId);
    void TransitionToNavAppExecutionView(AppVersionReference appVersionReference, ApplicationPackageId applicationPackageId);
    void TransitionToInboxView(InboxTransition inboxTransition);
    void TransitionToScriptView(DiagnosticStartInfo startInfo);
    void UpdateBusyness(bool isBusy);
}
