/*
 * Backs the view of one application package's contents. User actions such as starting, stopping,
 * restarting, favoriting, opening an inbox or opening a context menu are forwarded as presenter
 * actions. The remaining methods replace the item collection, set inbox loading and busy state, or
 * raise navigation and menu events for subscribers. Initialize stores the package name and then
 * starts the presenter's started action, while initialization itself is handed to the base class
 * as a callback that starts the presenter's initialize action.
 */
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class ApplicationPackageContentViewModel :
    ViewPresenterModel<IApplicationPackageContentView, IApplicationPackageContentPresenter>,
    IApplicationPackageContentView

{
    /// <summary>
    /// Kept alongside the base class's Presenter; every forwarding method here goes through this
    /// field.
    /// </summary>
    private readonly IApplicationPackageContentPresenter _presenter;
    /// <summary>
    /// Passed on to each ContextualMenuViewModel created in OpenContextualMenu.
    /// </summary>
    private readonly SingleTranslationResolver<IContextualMenuStrings> _contextualMenuStrings;

    public ApplicationPackageContentViewModel(IApplicationPackageContentPresenter presenter,
        SingleTranslationResolver<IContextualMenuStrings> contextualMenuStrings) : base(presenter,
        () => presenter.OnInitialize.Start())
    {
        _presenter = presenter;
        _contextualMenuStrings = contextualMenuStrings;
    }

    public void Reload(ApplicationPackageId applicationPackageId)
    {
        _presenter.OnReload.Start(applicationPackageId);
    }

    /// <summary>
    /// This overload turns a user request into a presenter action; the overload taking a presenter
    /// goes the other way and builds the menu view model.
    /// </summary>
    public void OpenContextualMenu(OpenContextMenuParameters parameters)
    {
        _presenter.OnOpenContextualMenu.Start(parameters.AppId, parameters.ArchitectureType);
    }

    public void StartApplication(StartApplicationParameters parameters)
    {
        _presenter.OnStartApplication.Start(parameters);
    }

    public void OpenInbox(AppId appId)
    {
        _presenter.OnOpenInbox.Start(appId);
    }

    public void RestartApplication(AppId appId)
    {
        _presenter.OnRestartApplication.Start(appId);
    }

    public void StopApplication(AppId appId)
    {
        _presenter.OnStopApplication.Start(appId);
    }

    public void ToggleFavorite(AppId appId)
    {
        _presenter.OnToggleFavorite.Start(appId);
    }

    public event EventHandler<ExecutionId>? TransitionedToExecution;
    public event EventHandler<NavAppExecutionStartParameters>? TransitionedToNavAppExecution;
    public event EventHandler? OnInboxUpdate;
    public event EventHandler<TransitionedToInboxViewEventArgs>? TransitionedToInboxView;
    public event EventHandler<ContextualMenuOpenViewEventArgs>? ContextualOpened;
    /// <summary>
    /// Set only in Initialize, with no change notification.
    /// </summary>
    public string? PackageName { get; private set; }

    public ApplicationPackageContentCollection? ApplicationPackageContentCollection
    {
        get => field;
        // Unlike IsInboxLoading, this setter notifies on every assignment, so UpdatePackage,
        // Started and RefreshItems refresh bindings even when handed the same instance.
        private set
        {
            field = value;
            RaisePropertyChanged(nameof(ApplicationPackageContentCollection));
        }
    }

    public bool IsInboxLoading
    {
        get => field;
        private set
        {
            // Skips the notification when the value is unchanged.
            if (field == value) return;
            field = value;
            RaisePropertyChanged(nameof(IsInboxLoading));
        }
    }

    public void UpdatePackage(ApplicationPackageContentCollection applicationPackageCollection)
    {
        ApplicationPackageContentCollection = applicationPackageCollection;
    }

    public void Initialize(string packageName)
    {
        PackageName = packageName;
        _presenter.OnStarted.Start();
    }

    public void Started(ApplicationPackageContentCollection applicationPackageContentCollection,
        bool isLoadingInboxes)
    {
        ApplicationPackageContentCollection = applicationPackageContentCollection;
        IsInboxLoading = isLoadingInboxes;
    }

    public void TransitionToExecutionView(ExecutionId executionId)
    {
        TransitionedToExecution?.Invoke(this, executionId);
    }

    public void TransitionToInboxView(InboxTransition inboxTransition)
    {
        TransitionedToInboxView?.Invoke(this,
            new TransitionedToInboxViewEventArgs(Actually.No<ApplicationPackageId>(), inboxTransition));
    }

    public void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters)
    {
        TransitionedToNavAppExecution?.Invoke(this, startParameters);
    }

    public void OpenContextualMenu(IContextualMenuPresenter presenter)
    {
        // A new menu view model is built on each call; its constructor only enrols with the
        // presenter, so whoever handles ContextualOpened must run InitializeAsync to start the
        // presenter's initialize action.
        var args = new ContextualMenuOpenViewEventArgs(
            new ContextualMenuViewModel(presenter, _contextualMenuStrings));
        ContextualOpened?.Invoke(this, args);
    }

    public void RefreshItems(ApplicationPackageContentCollection applicationPackageContentCollection)
    {
        ApplicationPackageContentCollection = applicationPackageContentCollection;
    }

    public void UpdateLoadingStateOfInbox(AppId appId, bool isLoadingInboxes)
    {
        // Handlers run before IsInboxLoading is updated, so they still read the previous value.
        OnInboxUpdate?.Invoke(this, EventArgs.Empty);
        IsInboxLoading = isLoadingInboxes;
    }

    public void SetBusyness(bool isBusy)
    {
        SetLoadMaskBusyness(isBusy);
    }
}
