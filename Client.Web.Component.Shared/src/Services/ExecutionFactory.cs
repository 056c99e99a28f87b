/*
 * Builds a new ExecutionViewModel on each call to Create. Each view model gets a fresh presenter
 * from the view injector and the settings as they are at that moment. It also gets the
 * collaborators received by the constructor, which are the same instances for every view model
 * this factory creates, including one shared GridCalculatedSizeState.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Composition;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;


namespace Client.Web.Component.Shared.Services
{
    public class ExecutionFactory
    {
        /// <summary>
        /// These are stored once and handed unchanged to every view model that Create builds.
        /// </summary>
        private readonly IViewInjector _viewInjector;
        private readonly ITextMeasurerProvider _textMeasurerProvider;
        private readonly IScreenWidthProvider _screenWidthProvider;
        private readonly GridCalculatedSizeState _gridSizer;
        private readonly IColumnSizeLookup _columnSizeLookup;
        private readonly IExecutionStrings _executionStrings;
        private readonly IDiagnosticPanelStrings _diagnosticPanelStrings;
        private readonly IUserStepStrings _userStepStrings;

        /// <summary>
        /// userStepStrings comes before diagnosticPanelStrings here, but after it in the
        /// ExecutionViewModel call. Each is assigned to its field by name, so the order difference
        /// has no effect.
        /// </summary>
        public ExecutionFactory(
            IViewInjector viewInjector,
            ITextMeasurerProvider textMeasurerProvider,
            IScreenWidthProvider screenWidthProvider,
            GridCalculatedSizeState gridSizer,
            IColumnSizeLookup columnSizeLookup,
            IExecutionStrings executionStrings,
            IUserStepStrings userStepStrings,
            IDiagnosticPanelStrings diagnosticPanelStrings)
        {
            _viewInjector = viewInjector;
            _textMeasurerProvider = textMeasurerProvider;
            _screenWidthProvider = screenWidthProvider;
            _gridSizer = gridSizer;
            _columnSizeLookup = columnSizeLookup;
            _executionStrings = executionStrings;
            _diagnosticPanelStrings = diagnosticPanelStrings;
            _userStepStrings = userStepStrings;
        }

        public ExecutionViewModel Create()
        {
            var presenter = _viewInjector.CreateExecutionViewPresenter();
            // Settings are read on every Create, so a changed WedgeListenerMode affects only view
            // models created afterwards.
            var settings = _viewInjector.GetSettings();

            // WedgeListenerMode is cast to ScannerWedgeListenerMode before it is passed to the
            // constructor.
            return new ExecutionViewModel(presenter, _textMeasurerProvider,
                _screenWidthProvider, (ScannerWedgeListenerMode)settings.WedgeListenerMode, _gridSizer, _executionStrings,
                _diagnosticPanelStrings, _userStepStrings, _columnSizeLookup);
        }
    }
}
