/*
 * Renders the view model's StyledText inside a div through StyledTextRenderBuilder, and gates
 * rendering with a flag that property and view model changes set and each completed render clears.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;
using Client.Web.Component.Shared.Text;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class HeaderControl : BaseControl<HeaderViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        HeaderViewModel model;

        // A null StyledText renders nothing instead of reaching the builder.
        if(TryGetViewModel(out model) && model.StyledText != null)
        {
            __builder.AddContent(0, StyledTextRenderBuilder.Build(model.StyledText, "div", true));
        }
    }

    protected override bool ShouldRender()
    {
        return _shouldRender;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Later renders are skipped until a change sets the flag again.
        _shouldRender = false;

        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void ViewModelChanged(HeaderViewModel model)
    {
        _shouldRender = true;
    }

    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _shouldRender = true;
        base.OnPropertyChanged(sender, e);
    }

    /// <summary>
    /// Starts true so the first renders go through.
    /// </summary>
    private bool _shouldRender = true;
}
