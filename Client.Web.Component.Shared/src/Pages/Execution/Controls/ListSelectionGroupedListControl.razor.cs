/*
 * Combines a search prompt with a ListSelectionControl and adds keyboard navigation over the list.
 * Both children render with the same view model and are captured by reference, and the list gets
 * an id prefix made unique per instance from a new Guid. A view-model change clears the prompt's
 * search text and, after the next render, moves focus to the search field if the model asks for
 * focus or refocus. Keys pressed on the container are matched to shortcuts: Ctrl+Alt+F focuses the
 * search field, and Ctrl+ArrowUp or Ctrl+ArrowDown moves focus between numbered list items through
 * ListSelectionControl.FocusItem.
 */
using System;
using System.Threading.Tasks;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Pages.Execution.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    using ElbeRix.Framework.Util;

    public class ListSelectionGroupedListControl : BaseControl<ListSelectionListViewModel>
    {
        /// <summary>
        /// Captured by reference at render time and null until then, so every use goes through the
        /// null-conditional operator.
        /// </summary>
        private ListSelectionControl? _listSelectionControl;
        private ListSelectionListPromptControl? _listSelectionListPromptControl;
        
        [Inject]
        private IJSRuntime Js { get; set; } = default!;

        /// <summary>
        /// Passed on as ListSelectionId, so item ids from this instance don't collide with those of
        /// another grouped list on the page.
        /// </summary>
        private string _listSelectionControlIndexId = "list-selection-control-" + Guid.NewGuid().ToShortGuid();
        private bool _modelChanged;
        /// <summary>
        /// Index of the list item that the arrow keys move from; 0 sits before the first item
        /// because items are numbered from 1, so Ctrl+ArrowDown from 0 focuses item 1.
        /// </summary>
        private int _focusItemId = 0;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (TryGetViewModel(out ListSelectionListViewModel model))
            {
                __builder.OpenElement(0, "div");
                // The tabindex makes the container focusable, so it receives keydown events,
                // including those that bubble up from the prompt and the list.
                __builder.AddAttribute(1, "tabindex", "0");
                __builder.AddAttribute(2, "id", "_elementId");
                __builder.AddAttribute(3, "class", "listSelectionContainer");
                __builder.AddAttribute<KeyboardEventArgs>(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>((object) this, new Func<KeyboardEventArgs, Task>(this.OnKeyDown)));
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "style", "padding-bottom: 4px;");
                __builder.OpenComponent<ListSelectionListPromptControl>(7);
                __builder.AddComponentParameter(8, "ViewModel", (object) model);
                __builder.AddComponentParameter(9, "IsDialog", (object) false);
                __builder.AddComponentReferenceCapture(10, (Action<object>) (__value => this._listSelectionListPromptControl = (ListSelectionListPromptControl) __value));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\r\n        ");
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "style", "max-height: 80vh; overflow-y: hidden; display: flex;");
                __builder.OpenComponent<ListSelectionControl>(14);
                __builder.AddComponentParameter(15, "ViewModel", (object) (ControlViewModel) model);
                __builder.AddComponentParameter(16, "ListSelectionId", (object) _listSelectionControlIndexId);
                __builder.AddComponentReferenceCapture(17, (Action<object>) (__value => this._listSelectionControl = (ListSelectionControl) __value));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

        protected override void ViewModelChanged(ListSelectionListViewModel model)
        {
            _modelChanged = true;
            // Before the first render no prompt has been captured, and the call is skipped.
            _listSelectionListPromptControl?.ClearViewModelSearchText();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_modelChanged && TryGetViewModel(out ListSelectionListViewModel? model))
            {
                // _modelChanged is cleared only inside TakeFocus, so if neither flag is set it
                // stays true and later renders check the flags again.
                if (model.ShouldTakeFocus || model.ShouldControlRefocus)
                {
                    await TakeFocus();
                }
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        protected override async ValueTask TakeFocus()
        {
            await ScrollToControlAsync();
            // Focus goes to the search field, not to the list.
            _listSelectionListPromptControl?.FocusPromptSearchField();
            _modelChanged = false;
        }

        private async Task OnKeyDown(KeyboardEventArgs args)
        {
            // Held-down keys and events without a key value are ignored, so holding an arrow key
            // does not keep moving the focus.
            if (args.Repeat || string.IsNullOrEmpty(args.Key))
                return;
            
            // Syncs the index with the element that currently has focus, as reported by a JS
            // function; -1 keeps the previous index.
            var focusedItemId = await Js.InvokeAsync<int>("getActiveElementId");
            if (focusedItemId != -1)
            {
                _focusItemId = focusedItemId;
            }
            
            // Single-character keys are lowercased so the shortcut matches both F and f, while
            // named keys such as ArrowUp keep their casing.
            var key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

            switch (key)
            {
                // Resetting to 0 means the next Ctrl+ArrowDown lands on item 1.
                case "f" when args is { AltKey: true, CtrlKey: true }:
                    _focusItemId = 0;
                    _listSelectionListPromptControl?.FocusPromptSearchField();
                    break;
                case "ArrowUp" when args.CtrlKey:
                    SwitchFocusedListItem(-1);
                    break;
                // ArrowDown without Ctrl reaches this case but does nothing.
                case "ArrowDown":
                {
                    if (args.CtrlKey)
                    {
                        SwitchFocusedListItem(1);
                    }

                    break;
                }
            }
        }
                
        /// <summary>
        /// Moves the index by value and asks the list to focus that item; a result below 0 becomes
        /// 1, so Ctrl+ArrowUp from 0 gives 1, while Ctrl+ArrowUp from 1 gives 0.
        /// </summary>
        private void SwitchFocusedListItem(int value)
        {
            _focusItemId += value;
            if (_focusItemId < 0)
            {
                _focusItemId = 1;
            }
            
            // The focus task is not awaited; it is handed to CatchAndLog, and the key handler
            // returns at once.
            _listSelectionControl?.FocusItem(_focusItemId).CatchAndLog();
        }
    }
}
