/*
 * Hosts a fullscreen list selection dialog for the list presenter found by InstanceId.
 * Initialization wraps that presenter in a view model whose Closed event closes the dialog. After
 * the first render the component registers with KeyEventService, including for Escape. Key presses
 * move the focused list item, jump to the prompt search field or close the dialog, and Dispose
 * removes the subscription and the key registration.
 */
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Execution.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using System;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Dialogs;

using ElbeRix.Framework.Util;

public partial class ListFullscreenDialog : IDisposable, IKeyListener
{
    [Inject] KeyEventService KeyEventService { get; set; } = null!;
    [Inject] Composition.IViewInjector ViewInjector { get; set; } = null!;

    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = null!;

    [Parameter, EditorRequired] public ListSelectionInstanceId InstanceId { get; set; }

    ListSelectionListViewModel? _viewModel;
    ListSelectionControl? _listSelectionControl;
    ListSelectionListPromptControl? _listSelectionListPromptControl;
    /// <summary>
    /// Focus position: 0 stands for the prompt search field, and list items are kept within
    /// 1..Items.Count by SwitchFocusedListItem.
    /// </summary>
    int _focusItemId;
    Guid? _connectionId;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // If no presenter is found, _viewModel stays null and the later uses check for that.
        if (ViewInjector.GetListPresenter(InstanceId).TryGetValue(out var presenter))
        {
            _viewModel = new ListSelectionListViewModel(presenter, Fun.Nop, Fun.Nop);
            _viewModel.Closed += Close;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _connectionId = KeyEventService.Connect(this, KeyListenerOptions.RegisterEscapeKey);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private void ForceRender()
        => (MudDialog as MudBlazor.Interfaces.IMudStateHasChanged)?.StateHasChanged();

    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat)
        {
            return ValueTask.FromResult(true);
        }

        // An id of -1 is the default when a caller names no item, so only a real id replaces the
        // tracked focus.
        if (id != -1)
        {
            _focusItemId = id;
        }

        // Single-character keys are lowercased so "F" with Shift or Caps Lock still matches "f";
        // named keys such as "ArrowUp" keep their case.
        string key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

        switch (key)
        {
            case "f":
                if (args.AltKey && args.CtrlKey)
                {
                    _focusItemId = 0;
                    _listSelectionListPromptControl?.FocusPromptSearchField();
                }
                break;

            case "ArrowUp":
                if (args.CtrlKey)
                    SwitchFocusedListItem(-1);
                break;

            case "ArrowDown":
                if (args.CtrlKey)
                    SwitchFocusedListItem(1);
                break;

            case "Escape":
                MudDialog.Close();
                break;
        }

        return ValueTask.FromResult(true);
    }

    public void SwitchFocusedListItem(int value)
    {
        // Clamps the new position to 1..Items.Count: with 5 items, 5 + 1 = 6 becomes 5, and 0 - 1
        // = -1 becomes 1. With no view model the upper comparison is false, so only the lower
        // bound applies.
        _focusItemId += value;

        if (_focusItemId >= _viewModel?.Items.Count)
        {
            _focusItemId = _viewModel.Items.Count;
        }

        if (_focusItemId < 1)
        {
            _focusItemId = 1;
        }

        _listSelectionControl?.FocusItem(_focusItemId).CatchAndLog();
    }

    private void Close(object? b, EventArgs args)
        => InvokeAsync(() => { MudDialog.Close(); }).CatchAndLog();

    public void Dispose()
    {
        if (_viewModel is not null)
        {
            _viewModel.Closed -= Close;
        }

        if (_connectionId is not null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }
}
