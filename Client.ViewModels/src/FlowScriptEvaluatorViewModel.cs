/*
 * Bridges a script-evaluation screen and its presenter. The constructor enrols the view model with
 * the presenter. OnInitialized and OnEvaluate start the presenter's matching commands. The
 * view-contract methods Initialize, OnResult and ClearText set the TypeChecker and Result
 * properties, which raise change notifications for bound views.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;

namespace Client.ViewModels
{
    public class FlowScriptEvaluatorViewModel : ViewModel, IFlowScriptEvaluatorView
    {
        private readonly IFlowScriptEvaluatorPresenter _presenter;

        private string _result;
        private IScriptTypeChecker _typeChecker;
        public FlowScriptEvaluatorViewModel(IFlowScriptEvaluatorPresenter presenter)
        {
            this._presenter = presenter;
            // Registers this instance with the presenter as the view it calls back into.
            presenter.Enrol(this);
        }

        public void OnInitialized()
        {
            _presenter.OnInitialize.Start();
        }

        public void OnEvaluate(string script)
        {
            _presenter.OnEvaluate.Start(script);
        }
        
        public string Result
        {
            get { return _result; }
            // No equality check, so every assignment raises a notification, even when the text is
            // unchanged.
            set
            {
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }

        public IScriptTypeChecker TypeChecker
        {
            get { return _typeChecker; }
            set
            {
                _typeChecker = value;
                RaisePropertyChanged(nameof(TypeChecker));
            }
        }

        public void OnResult(string result)
        {
            Result = result;
        }

        public void Initialize(IScriptTypeChecker typeChecker)
        {
            TypeChecker = typeChecker;
        }

        public void ClearText()
        {
            Result = string.Empty;
        }
    }
}
