/*
 * Shows the My Data view in a dialog built on the presenter-backed component base. While the
 * dialog is open it hides the scrollbars of both the html and body elements. It re-renders
 * whenever the view model raises PropertyChanged, and Escape, received through KeyEventService,
 * closes it. DisposeAsync reverses these steps: it unsubscribes, disconnects the key listener and
 * shows the scrollbars again.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Dialogs
{
    public partial class MyDataDialog : PresenterViewComponentBase<MyDataViewModel, ElbeRix.Flow.Client.Presenter.MyData.IMyDataView, ElbeRix.Flow.Client.Presenter.MyData.IMyDataViewPresenter>, IKeyListener, IAsyncDisposable
    {
        [Inject] Services.ScrollLockService ScrollLock { get; set; } = null!;
        [Inject] ElbeRix.Flow.Client.Presenter.Execution.SingleTranslationResolver<ElbeRix.Flow.Client.Presenter.MyData.IMyDataStrings> MyDataStrings { get; set; } = null!;
        [Inject] KeyEventService KeyEventService { get; set; } = null!;
        [CascadingParameter] MudBlazor.IMudDialogInstance MudDialog { get; set; } = null!;

        Guid? _connectionId;

        protected override async Task OnInitializedAsync()
        {
            // Unsubscribed in DisposeAsync; the handler re-renders through InvokeAsync so
            // StateHasChanged runs on the renderer's context.
            ComponentViewModel.PropertyChanged += StateChanged;
            await ScrollLock.SetScrollbarVisibility(false, Services.ScrollLockElement.Html);
            await ScrollLock.SetScrollbarVisibility(false, Services.ScrollLockElement.Body);
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The connection id is kept so that DisposeAsync disconnects only when a
                // connection was actually made.
                _connectionId = KeyEventService.Connect(this, KeyListenerOptions.RegisterEscapeKey);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
        {
            if (args.Repeat)
            {
                return ValueTask.FromResult(true);
            }

            // Single-character keys are lowercased while named keys keep their case, so the
            // "Escape" case matches as written.
            string key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;
            switch (key)
            {
                case "Escape":
                    MudDialog.Close();
                    break;
            }
            return ValueTask.FromResult(true);
        }

        private async void StateChanged(object? b, EventArgs __) => await InvokeAsync(StateHasChanged);

        public async ValueTask DisposeAsync()
        {
            ComponentViewModel.PropertyChanged -= StateChanged;

            if (_connectionId is not null)
            {
                KeyEventService.Disconnect(_connectionId.Value);
            }

            // Restores the scrollbars hidden in OnInitializedAsync, html first and then body, in
            // the same order they were hidden.
            await ScrollLock.SetScrollbarVisibility(true, Services.ScrollLockElement.Html);
            await ScrollLock.SetScrollbarVisibility(true, Services.ScrollLockElement.Body);
        }
    }
}
