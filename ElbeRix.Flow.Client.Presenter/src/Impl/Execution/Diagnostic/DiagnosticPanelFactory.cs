/*
 * Decides for each execution screen whether it gets a diagnostic panel. Create reads the
 * DiagnosticEnabled setting, the one the connection presenter turns on at every start. Only when
 * the setting is on does it build a DiagnosticPanelViewPresenter for the job, from the resolved
 * panel strings and the injected readers, thread runner and action factory.
 */
using Client.Core;
using Client.Core.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// Makes the diagnostic panel of a job's execution screen, when the user's settings turn diagnostics on.
/// </summary>
public class DiagnosticPanelFactory(
    Job job,
    ITranslatedStringsResolver translatedStringsResolver,
    IClientStateReader clientStateReader,
    IClientStateContainer clientStateContainer,
    ISettingsStore settingsStore,
    ISettingsKeyCollection settingsKeyCollection,
    IUIThreadRunner uiThreadRunner,
    PresenterActionFactory presenterActionFactory)
{
    /// <summary>
    /// Otherwise(false) makes a missing setting count as off. Each call that finds the setting on
    /// builds a new presenter.
    /// </summary>
    public IMaybe<DiagnosticPanelViewPresenter> Create() =>
        settingsStore.GetBool(settingsKeyCollection.DiagnosticEnabled).Otherwise(false)
            ? new DiagnosticPanelViewPresenter(job, translatedStringsResolver.Resolve<IDiagnosticPanelStrings>(), clientStateReader,
                clientStateContainer, uiThreadRunner, presenterActionFactory).ToSome<DiagnosticPanelViewPresenter>()
            : Actually.No<DiagnosticPanelViewPresenter>();
}
