/*
 * Base class for components that display a control view model of type T. When a ViewModel
 * parameter arrives, it detaches from the previous model, attaches to the new one's
 * property-change and focus-request events, and re-renders or moves focus when those events fire.
 * On disposal it detaches again. Derived controls hook in through the virtual register, change,
 * focus and dispose methods. They reach the browser through FocusManager, using the model's
 * ControlId text plus an optional suffix as the element id.
 */
#nullable enable
using MudBlazor;
namespace Client.Web.Component.Shared.Pages.Execution.Controls;

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Framework.Util;

public class BaseControl<T> : ComponentBase, IAsyncDisposable where T : ControlViewModel
{
    /// <summary>
    /// Renders nothing; derived controls supply all markup.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }

    [Inject]
    private FocusManager FocusManager { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public ControlViewModel? ViewModel { get; set; }

    /// <summary>
    /// Returns ViewModel cast to T, or null when it is unset or of another type.
    /// </summary>
    protected T? GetViewModel()
    {
        T? val = ViewModel as T;
        if (val == null)
        {
            val = null;
        }

        return val;
    }

    /// <summary>
    /// Same cast as GetViewModel, but wrapped so an unset or mistyped model becomes an empty maybe.
    /// </summary>
    protected IMaybe<T> TryGetViewModel()
    {
        T? val = ViewModel as T;
        if (val != null)
        {
            return Actually.Yes(val);
        }

        return Actually.No<T>();
    }

    /// <summary>
    /// When this returns false, model is null despite its non-null type, so callers must check the
    /// result first.
    /// </summary>
    protected bool TryGetViewModel(out T model)
    {
        T? val = ViewModel as T;
        if (val == null)
        {
            model = null!;
            return false;
        }

        model = val;
        return true;
    }

    /// <summary>
    /// Set only once the first render has finished; OnTakeFocus ignores focus events until then.
    /// </summary>
    protected bool IsRendered { get; private set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            IsRendered = true;
            ControlViewModel? viewModel = ViewModel;
            // A focus request made before the first render is picked up here through the model's
            // FocusRequested flag.
            if (viewModel != null && viewModel.FocusRequested)
            {
                await TakeFocus();
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Runs before base.SetParametersAsync assigns ViewModel, so BindViewModel still sees the
        // old model and can unsubscribe from it.
        if (parameters.TryGetValue<ControlViewModel>("ViewModel", out var value))
        {
            BindViewModel(value);
        }

        return base.SetParametersAsync(parameters);
    }

    private void BindViewModel(ControlViewModel model)
    {
        // If the incoming model equals the current one, nothing is rebound, so handlers are never
        // attached twice.
        if (!(ViewModel == null) && model != null && model.Equals(ViewModel))
        {
            return;
        }

        if (ViewModel != null)
        {
            UnregisterInternalEvents(ViewModel);
            UnregisterEvents((T)(object)ViewModel);
        }

        ViewModel = model;
        if (ViewModel != null)
        {
            // Derived controls get the new model before any event handlers are attached to it.
            ViewModelChanged((T)(object)ViewModel);
        }

        if (ViewModel != null)
        {
            RegisterInternalEvents(ViewModel);
            RegisterEvents((T)(object)ViewModel);
        }
    }

    private void UnregisterInternalEvents(ControlViewModel model)
    {
        model.PropertyChanged -= OnExternalPropertyChanged;
        model.OnGotFocus -= OnTakeFocus;
    }

    protected virtual void UnregisterEvents(T model)
    {
    }

    private void RegisterInternalEvents(ControlViewModel model)
    {
        model.PropertyChanged += OnExternalPropertyChanged;
        model.OnGotFocus += OnTakeFocus;
    }

    protected virtual void RegisterEvents(T model)
    {
    }

    protected virtual void ViewModelChanged(T model)
    {
    }

    protected void ControlFocused()
    {
        if (TryGetViewModel(out var model))
        {
            ControlViewModel val = model;
            if (val != null)
            {
                val.FocusControl();
            }
        }
    }

    protected void ControlBlurred()
    {
        if (TryGetViewModel(out var model))
        {
            ControlViewModel val = model;
            if (val != null)
            {
                val.BlurControl();
            }
        }
    }

    protected virtual void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        StateHasChanged();
    }

    /// <summary>
    /// The model can raise PropertyChanged outside the renderer's context, so the handler is
    /// dispatched through InvokeAsync. The resulting task goes to CatchAndLog instead of being
    /// awaited.
    /// </summary>
    private void OnExternalPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        InvokeAsync(delegate
        {
            OnPropertyChanged(sender, e);
        }).CatchAndLog();
    }

    private void OnTakeFocus(object? sender, object e)
    {
        // Only acts after the first render and when the model is a T; TakeFocus is started without
        // awaiting it.
        if (IsRendered && TryGetViewModel().IsSome())
        {
#pragma warning disable CS4014
            TakeFocus();
#pragma warning restore CS4014
        }
    }

    protected ValueTask ScrollToControlAsync(string itemId = "")
    {
        if (ViewModel == null)
        {
            return default(ValueTask);
        }

        // The element id is the ControlId text followed by itemId, e.g. suffix "-2" targets the id
        // of ControlId plus "-2". With no model, nothing is called and a completed task is
        // returned.
        return FocusManager.ScrollToElement(ViewModel.ControlId.ToString() + itemId);
    }

    protected ValueTask FocusControlAsync(string itemId = "")
    {
        if (ViewModel == null)
        {
            return default(ValueTask);
        }

        return FocusManager.FocusElement(ViewModel.ControlId.ToString() + itemId);
    }

    protected ValueTask FocusControlChildInputAsync(string itemId = "")
    {
        if (ViewModel == null)
        {
            return default(ValueTask);
        }

        return FocusManager.FocusElementChildInput(ViewModel.ControlId.ToString() + itemId);
    }

    protected virtual ValueTask TakeFocus()
    {
        return default(ValueTask);
    }

    public ValueTask DisposeAsync()
    {
        // If ViewModel is not a T, nothing is unsubscribed and Dispose is not called.
        if (!TryGetViewModel(out var model))
        {
            return default(ValueTask);
        }

        UnregisterInternalEvents(model);
        UnregisterEvents(model);
        return Dispose(model);
    }

    protected virtual ValueTask Dispose(T model)
    {
        return default(ValueTask);
    }
}
