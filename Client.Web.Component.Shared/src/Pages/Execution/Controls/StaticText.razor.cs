/*
 * Renders a view model's styled text inside a div through StyledTextRenderBuilder, and skips
 * re-renders unless something has changed. The _shouldRender flag is cleared after each render. It
 * is set again when the view model is replaced or raises a property change, so a parent re-render
 * alone does not rebuild the text.
 */
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using Microsoft.AspNetCore.Components;
using Client.Web.Component.Shared.Text;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class StaticText : BaseControl<StaticTextViewModel>
{
    /// <summary>
    /// Starts as true so the first render is not suppressed.
    /// </summary>
    private bool _shouldRender = true;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Nothing is emitted when there is no model or its StyledText is null.
        if (TryGetViewModel(out var model) && model.StyledText != null)
        {
            __builder.AddContent(0, StyledTextRenderBuilder.Build(model.StyledText, "div", true));
        }
    }

    protected override bool ShouldRender() => _shouldRender;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        _shouldRender = false;
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void ViewModelChanged(StaticTextViewModel model) => _shouldRender = true;

    protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        _shouldRender = true;
        base.OnPropertyChanged(sender, e);
    }
}
