/*
 * View model for a home navigation bar that shows the environment name, the user initials and a
 * data status. The base is given a callback that starts the presenter's OnInitialize. Initialize,
 * part of the view contract, stores the two texts and then starts the presenter's OnStarted.
 * Status changes arrive through UpdateMyDataStatus. A login transition is surfaced only as the
 * TransitionedToLoginView event.
 */
using System;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Framework.Util;

namespace Client.ViewModels
{
    public class HomeNavControllerViewModel : ViewPresenterModel<IHomeNavControllerView, IHomeNavControllerPresenter>, IHomeNavControllerView
    {
        public event EventHandler TransitionedToLoginView;
        public string FullEnvironmentName { get; private set; } = string.Empty;
        private MyDataStatus _status;
        public string UserInitials { get; private set; } = string.Empty;

        public HomeNavControllerViewModel(IHomeNavControllerPresenter presenter)
            : base(presenter, () => presenter.OnInitialize.Start())
        {
        }

        /// <summary>
        /// The texts are assigned before OnStarted is started, so they are in place if the
        /// presenter reads them. Their auto setters raise no change notification.
        /// </summary>
        public void Initialize(string fullEnvironmentName, string userInitials)
        {
            FullEnvironmentName = fullEnvironmentName;
            UserInitials = userInitials;
            Presenter.OnStarted.Start();
        }

        public void UpdateMyDataStatus(MyDataStatus status)
        {
            MyDataStatus = status;
        }

        public void StartWorkflowFromDeepLinkQuestion(DeepLinkEvent deepLinkEvent)
        {
        }

        public void TransitionToExecutionView(ExecutionId executionId)
        {
        }

        public void TransitionToProfileView()
        {
        }

        public void SetBusyness(bool isBusy)
        {
            SetLoadMaskBusyness(isBusy);
        }

        public MyDataStatus MyDataStatus
        {
            get { return _status; }
            set
            {
                // Assigning the same status again is ignored, so no redundant notification is
                // raised.
                if (_status == value)
                {
                    return;
                }
                _status = value;
                RaisePropertyChanged(nameof(MyDataStatus));
            }
        }

        void IView.TransitionToLoginView()
        {
            TransitionedToLoginView?.Invoke(this, EventArgs.Empty);
        }
    }
}
