/*
 * Connects the diagnostic-connection view model to page navigation and MudBlazor dialogs.
 * BeforeEnrolConfiguration subscribes to four transition events and PropertyChanged. Each
 * transition handler runs its work through InvokeAsync, so the work happens on the component's
 * dispatcher, and then either navigates or opens a dialog. Changes to IsBusy are forwarded to the
 * OnLoadingChanged parameter. Dispose removes the same five handlers before calling base.Dispose,
 * so a subscription and its removal must always be added or taken out together.
 */
using System;
using System.ComponentModel;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.Web.Component.Shared
{
    public partial class DiagnosticConnection :
        PresenterViewComponentBase<DiagnosticConnectionViewModel, IDiagnosticConnectionView,
            IDiagnosticConnectionPresenter>
    {
        /// <summary>
        /// Each time the view model reports an IsBusy change, the parent receives the new IsBusy
        /// value.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnLoadingChanged { get; set; }

        /// <summary>
        /// Runs before the base class enrols its configuration. Every handler attached here is
        /// detached in Dispose. A handler added here but not removed there stays referenced by the
        /// view model's event after the component is disposed.
        /// </summary>
        protected override void BeforeEnrolConfiguration()
        {
            ComponentViewModel.OnTransitionToExecutionView += OnTransitionToExecutionView;
            ComponentViewModel.OnTransitionToNavAppExecutionView += OnTransitionToNavAppExecutionView;
            ComponentViewModel.OnTransitionToInboxView += OnOpenInbox;
            ComponentViewModel.OnTransitionToScriptView += OnTransitionToScriptView;
            ComponentViewModel.PropertyChanged += OnStateChanged;
        }

        private void OnStateChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only IsBusy changes are forwarded. The callback's task is not awaited, so this
            // handler returns before the parent has finished handling it.
            if (e.PropertyName == nameof(ComponentViewModel.IsBusy))
                OnLoadingChanged.InvokeAsync(ComponentViewModel.IsBusy);
        }

        /// <summary>
        /// Handles a script transition by opening ScriptDialog with the start info as its StartInfo
        /// parameter. It is async void because it matches the event handler signature.
        /// </summary>
        private async void OnTransitionToScriptView(object? sender, DiagnosticStartInfo startInfo)
        {
            var parameters = new DialogParameters
            {
                { nameof(ScriptDialog.StartInfo), startInfo }
            };

            // With backdrop clicks disabled, clicking outside the script dialog does not close it.
            DialogOptions options = new() { BackdropClick = false };

            await InvokeAsync(() => DialogService.ShowAsync<ScriptDialog>(string.Empty, parameters, options));
        }

        private async void OnTransitionToExecutionView(object? sender, ExecutionId id)
            => await InvokeAsync(() => { NavigationManager.NavigateToExecution(id); });

        private async void OnTransitionToNavAppExecutionView(
            object? sender, NavAppExecutionStartParameters startParameters)
            => await InvokeAsync(() => { NavigationManager.NavigateToNavAppExecution(startParameters); });

        /// <summary>
        /// Unlike the two navigation handlers, this one discards the InvokeAsync task instead of
        /// awaiting it, so it returns at once.
        /// </summary>
        private void OnOpenInbox(object? sender, InboxTransition inboxTransition)
            => _ = InvokeAsync(() => { OpenInbox(inboxTransition); });

        /// <summary>
        /// Opens InboxDialog with the transition as its parameter. It is called only through
        /// InvokeAsync in OnOpenInbox. The dialog task is discarded.
        /// </summary>
        private void OpenInbox(InboxTransition transition)
        {
            var parameters = new DialogParameters
            {
                { nameof(InboxDialog.InboxTransition), transition }
            };

            // The inbox dialog is shown without a close button.
            DialogOptions options = new() { CloseButton = false };

            _ = DialogService.ShowAsync<InboxDialog>(string.Empty, parameters, options);
        }

        public override void Dispose()
        {
            // The handlers are removed before base.Dispose runs, so no view model event reaches
            // this component once it is torn down.
            ComponentViewModel.OnTransitionToInboxView -= OnOpenInbox;
            ComponentViewModel.OnTransitionToExecutionView -= OnTransitionToExecutionView;
            ComponentViewModel.OnTransitionToNavAppExecutionView -= OnTransitionToNavAppExecutionView;
            ComponentViewModel.OnTransitionToScriptView -= OnTransitionToScriptView;
            ComponentViewModel.PropertyChanged -= OnStateChanged;

            base.Dispose();
        }

        [Inject]
        private INavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        [Inject]
        private IViewInjector ViewInjector { get; set; } = null!;
    }
}
