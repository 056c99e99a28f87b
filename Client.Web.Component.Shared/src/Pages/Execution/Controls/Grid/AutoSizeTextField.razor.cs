/*
 * Keeps a grid text cell's textarea linked to a script-side resizer object, created through
 * TextAreaResizerService only when TextMode is Extended. Parameters are assigned by hand in
 * SetParametersAsync, and a ControlId change goes through SetControlId. That path disposes any
 * existing script object and clears _rendered, so the next OnAfterRenderAsync creates a new one
 * for the new element id. DisposeObserver is shared by that path and DisposeAsync, and it releases
 * the script object at most once.
 */
using Client.ViewModels.Controls.Grid;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Grid
{
    public partial class AutoSizeTextField : ComponentBase, IAsyncDisposable
    {
        #region Injects

        [Inject] private TextAreaResizerService ResizerService { get; set; }

        #endregion Injects

        #region Parameters

        [Parameter, EditorRequired] public string ControlId { get; set; }

        [Parameter, EditorRequired] public GridTextCellViewModel Model { get; set; }

        [Parameter, EditorRequired] public ColumnTextMode TextMode { get; set; }

        [Parameter, EditorRequired] public Action<KeyboardEventArgs> OnKeyUpEvent { get; set; }

        #endregion

        /// <summary>
        /// Stays empty until OnAfterRenderAsync has called Init; DisposeObserver resets it to empty
        /// after releasing the object.
        /// </summary>
        private IMaybe<IJSObjectReference> _instance = Actually.No<IJSObjectReference>();

        private bool _rendered;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The resizer is set up only once per ControlId. If TextMode is not Extended,
            // _rendered stays false, so a later render after switching to Extended still sets it
            // up.
            if (!_rendered && TextMode == ColumnTextMode.Extended)
            {
                _rendered = true;
                _instance = await ResizerService.Init(ControlId);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Each parameter is copied only when the parent supplied it, so a missing one keeps
            // its previous value.
            if (parameters.TryGetValue<ColumnTextMode>(nameof(TextMode), out var textMode))
            {
                TextMode = textMode;
            }

            if (parameters.TryGetValue<Action<KeyboardEventArgs>>(nameof(OnKeyUpEvent), out var onKeyUpEvent))
            {
                OnKeyUpEvent = onKeyUpEvent;
            }

            if (parameters.TryGetValue<GridTextCellViewModel>(nameof(Model), out var model))
            {
                Model = model;
            }

            if (parameters.TryGetValue<string>(nameof(ControlId), out var controlId))
            {
                await SetControlId(controlId);
            }

            // Passing an empty view lets the base class run its lifecycle and render without
            // assigning the parameters again, which would bypass SetControlId.
            await base.SetParametersAsync(ParameterView.Empty);
        }

        private async ValueTask SetControlId(string controlId)
        {
            // Calls Equals on the incoming value, so a supplied ControlId must not be null. An
            // unchanged id leaves the existing resizer in place.
            if (controlId.Equals(ControlId))
            {
                return;
            }

            // Both branches store the id and reset _rendered. Disposal runs only when an earlier,
            // non-empty id may have a live resizer.
            if (!string.IsNullOrEmpty(ControlId))
            {
                await DisposeObserver();
                ControlId = controlId;
                _rendered = false;
            }
            else
            {
                ControlId = controlId;
                _rendered = false;
            }
        }

        private async ValueTask DisposeObserver()
        {
            if (_instance.TryGetValue(out var instance))
            {
                // The script object's own dispose runs before the .NET reference is released.
                await instance.InvokeVoidAsync("dispose");
                await instance.DisposeAsync();
                // Resetting to empty makes a second DisposeObserver call, for example from
                // DisposeAsync after an id change, do nothing.
                _instance = Actually.No<IJSObjectReference>();
            }
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeObserver();
        }

        /// <summary>
        /// Builds a new dictionary on every access, so the id attribute always matches the current
        /// ControlId.
        /// </summary>
        private Dictionary<string, object> _userAttr =>
            new Dictionary<string, object>() { { "rows", "1" }, { "id", ControlId } };
    }
}
