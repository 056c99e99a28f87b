using Client.Core;
using Client.Core.Execution;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// Makes the diagnostic panel of a job's execution (variables, trace, breakpoints). Its panel
/// presenter is not written yet; the execution view offers the diagnostic mode only once it is.
/// </summary>
public sealed class DiagnosticPanelFactory(
    Job job,
    ITranslatedStringsResolver translatedStringsResolver,
    IClientStateContainer clientStateContainer,
    IClientStateReader clientStateReader,
    ISettingsStore settingsStore,
    ISettingsKeyCollection settingsKeyCollection,
    IUIThreadRunner uiThreadRunner,
    PresenterActionFactory presenterActionFactory);
