/*
 * View model for the home screen that passes user actions to its presenter and turns presenter
 * callbacks into bindable state or events. OnRendered, Reload, StartApplication, OpenInbox and
 * OpenContextualMenu(FavoriteApp) start the presenter's matching commands. Initialize,
 * UpdatePackages, RefreshItems, OnInboxStatusChanged and OnLogoChanged replace the package,
 * favourite, inbox-loading and logo state and raise property notifications. Transition methods do
 * no navigation themselves: each raises an event, and subscribers decide which screen to show.
 */
using System;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Framework.Util;

namespace Client.ViewModels
{
    public class HomeViewModel : ViewPresenterModel<IHomeView, IHomeViewPresenter>, IHomeView
    {
        public event EventHandler OnInboxUpdate;
        public event EventHandler<EventArgs> TransitionedToLoginView;
        public event EventHandler TransitionedToOrganizationSelector;
        public event EventHandler<OrganizationId> TransitionedToEnvironmentSelector;
        public event EventHandler<TransitionedToExecutionViewEventArgs> TransitionedToExecutionView;
        public event EventHandler<NavAppExecutionStartParameters> TransitionedToNavAppExecutionView;
        public event EventHandler<TransitionedToInboxViewEventArgs> TransitionedToInboxView;
        public event EventHandler<ContextualMenuOpenViewEventArgs> ContextualOpened;

        /// <summary>
        /// Both collections have private auto setters that raise no notification, so the methods
        /// that replace them raise it explicitly.
        /// </summary>
        public ApplicationPackageCollection ApplicationPackageCollection { get; private set; }
        public FavorizedAppsCollection FavorizedAppsCollection { get; private set; }

        public SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; }

        /// <summary>
        /// Kept only to build the view model for each contextual menu the presenter asks to open.
        /// </summary>
        private readonly SingleTranslationResolver<IContextualMenuStrings> _contextualMenuStrings;
        
        private bool _isInboxLoading;
        public bool IsInboxLoading
        {
            get { return _isInboxLoading; }
            set
            {
                // Skips the notification when the loading flag does not change.
                if (_isInboxLoading == value)
                {
                    return;
                }

                _isInboxLoading = value;
                RaisePropertyChanged(nameof(IsInboxLoading));
            }
        }

        private OrganizationLogoSource _organizationLogoSource = OrganizationLogoSource.None;

        public OrganizationLogoSource OrganizationLogoSource
        {
            get { return _organizationLogoSource; }
            // Unlike IsInboxLoading, this raises a notification on every assignment, including an
            // unchanged value.
            set
            {
                _organizationLogoSource = value;
                RaisePropertyChanged(nameof(OrganizationLogoSource));
            }
        }

        /// <summary>
        /// The base receives Fun.Nop as its callback; initialization is started from OnRendered
        /// instead.
        /// </summary>
        public HomeViewModel(IHomeViewPresenter presenter, SingleTranslationResolver<IHomeViewStrings> homeViewStrings, SingleTranslationResolver<IContextualMenuStrings> contextualMenuStrings) : base(presenter, Fun.Nop)
        {
            HomeViewStrings = homeViewStrings;
            _contextualMenuStrings = contextualMenuStrings;
        }

        public void OnRendered()
        {
            Presenter.OnInitialize.Start(InitializationMode.FirstTime);
        }

        public void Initialize(ApplicationPackageCollection appPackageCollection, FavorizedAppsCollection favorizedAppsCollection, OrganizationLogoSource organizationLogoSource, bool isInboxLoading, bool isLogoLoadingComplete)
        {
            ApplicationPackageCollection = appPackageCollection;
            FavorizedAppsCollection = favorizedAppsCollection;
            IsInboxLoading = isInboxLoading;
            OrganizationLogoSource = organizationLogoSource;
            // The view model tracks loading rather than completion, so the flag is inverted: a
            // finished logo load gives false.
            IsOrganizationLogoLoading = !isLogoLoadingComplete;
        }

        public void UpdatePackages(ApplicationPackageCollection applicationPackageCollection, FavorizedAppsCollection favorizedAppsCollection)
        {
            ApplicationPackageCollection = applicationPackageCollection;
            FavorizedAppsCollection = favorizedAppsCollection;
            // By the INotifyPropertyChanged convention, an empty property name tells bindings that
            // every property may have changed, which covers both collections at once.
            RaisePropertyChanged(string.Empty);
        }

        public void TransitionToExecutionView(ExecutionId executionId)
        {
            // Only the execution id is passed; the second argument of the event args is null.
            TransitionedToExecutionView?.Invoke(this, new TransitionedToExecutionViewEventArgs(executionId, null));
        }

        public void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters)
        {
            TransitionedToNavAppExecutionView?.Invoke(this, startParameters);
        }

        public void TransitionToInboxView(InboxTransition inboxTransition)
        {
            // No application package is attached, so the event carries an empty Maybe alongside
            // the transition.
            TransitionedToInboxView?.Invoke(this, new TransitionedToInboxViewEventArgs(Actually.No<ApplicationPackageId>(), inboxTransition));
        }

        public void TransitionToOrganizationView()
        {
            TransitionedToOrganizationSelector?.Invoke(this, EventArgs.Empty);
        }

        public void TransitionToEnvironmentView(OrganizationId organizationId)
        {
            TransitionedToEnvironmentSelector?.Invoke(this, organizationId);
        }

        public void OpenContextualMenu(IContextualMenuPresenter presenter)
        {
            // A new ContextualMenuViewModel wrapping the given presenter is created for each
            // opening and handed to subscribers in the event args.
            ContextualMenuOpenViewEventArgs arg = new ContextualMenuOpenViewEventArgs(new ContextualMenuViewModel(presenter, _contextualMenuStrings));
            ContextualOpened?.Invoke(this, arg);
        }
        
        public void Reload()
        {
            Presenter.OnReload.Start();
        }

        /// <summary>
        /// This overload for a favourite app only asks the presenter to open a menu. The overload
        /// taking a contextual menu presenter is the one that raises ContextualOpened.
        /// </summary>
        public void OpenContextualMenu(FavoriteApp app)
        {
            Presenter.OnOpenContextualMenu.Start(app);
        }

        public void OnInboxStatusChanged(bool isAnyInboxStillLoading)
        {
            // OnInboxUpdate subscribers run before IsInboxLoading is updated, so they still read
            // the previous loading flag.
            OnInboxUpdate?.Invoke(this, EventArgs.Empty);
            IsInboxLoading = isAnyInboxStillLoading;
        }

        public void OnLogoChanged(OrganizationLogoSource organizationLogoSource, bool hasDownloadedComplete)
        {
            OrganizationLogoSource = organizationLogoSource;
            IsOrganizationLogoLoading = !hasDownloadedComplete;
        }

        public void RefreshItems(FavorizedAppsCollection queristFavoriteApps)
        {
            // Only the favourites change here, so only that property is notified;
            // ApplicationPackageCollection keeps its value.
            FavorizedAppsCollection = queristFavoriteApps;
            RaisePropertyChanged(nameof(FavorizedAppsCollection));
        }

        public void SetBusyness(bool isBusy)
        {
            SetLoadMaskBusyness(isBusy);
        }

        public void StartApplication(StartApplicationParameters parameters)
        {
            Presenter.OnStartApplication.Start(parameters);
        }

        public void OpenInbox(AppId appId)
        {
            Presenter.OnOpenInbox.Start(appId);
        }

        private bool _isOrganizationLogoLoading;

        public bool IsOrganizationLogoLoading
        {
            get { return _isOrganizationLogoLoading; }
            set
            {
                _isOrganizationLogoLoading = value;
                RaisePropertyChanged(nameof(IsOrganizationLogoLoading));
            }
        }

        /// <summary>
        /// This explicit implementation is reachable only through the IView interface and signals
        /// the login transition to subscribers.
        /// </summary>
        void IView.TransitionToLoginView()
        {
            TransitionedToLoginView?.Invoke(this, EventArgs.Empty);
        }
    }
}
