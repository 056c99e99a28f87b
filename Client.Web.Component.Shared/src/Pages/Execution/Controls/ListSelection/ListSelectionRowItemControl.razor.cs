/*
 * Renders one entry of a fullscreen list selection as either a collapsible category header or a
 * selectable item row, chosen by the runtime type of the view model it receives. Renders are gated
 * by a private flag that ShouldRender returns. Three things set it: a new view model, a changed
 * selection state, or an image error. It is cleared after every render, so repeated parameter
 * pushes with nothing changed leave the output untouched. Clicking a row reports the row view
 * model to the parent through ChangeSelection. The new selection state comes back in a later
 * parameter set.
 */
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Framework.Util;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.ListSelection;

public class ListSelectionRowItemControl : ComponentBase
{
    /// <summary>
    /// Read by ShouldRender and reset in OnAfterRender, so each set-to-true buys exactly one
    /// render.
    /// </summary>
    private bool _shouldRender;
    /// <summary>
    /// Last IsSelected value seen for the row. It lets a selection toggle on the same view model
    /// instance be detected, which the equality check on the view model itself would not catch.
    /// </summary>
    private bool _selected;
    /// <summary>
    /// Only consulted for URL images; the file-source path relies on ImagePreview's own failure
    /// handling.
    /// </summary>
    private bool _imageLoadingFailed;
    [Parameter]
    [EditorRequired]
    public string IndexId { get; set; }

    [Parameter]
    [EditorRequired]
    public ListSelectionFullscreenItemViewModel ViewModel { get; set; }

    [Parameter]
    [EditorRequired]
    public bool MakeItemStyleSpace { get; set; }

    /// <summary>
    /// Only invoked for row view models. The component never flips IsSelected itself.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Action<ListSelectionFullscreenRowViewModel> ChangeSelection { get; set; }

    /// <summary>
    /// true cause the ListSelection that type of allows selecting multipul items at a time.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public bool AllowMulti { get; set; }

    /// <summary>
    /// The comparison runs before base.SetParametersAsync assigns the incoming values, so
    /// this.ViewModel still holds the previous model here. Example: the same row instance arrives
    /// with IsSelected now true while _selected is false, so the first branch is skipped, the
    /// second sets the render flag and stores true.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // If ViewModel is absent from the parameter set, model is null; the else branch then fails
        // its type test and nothing is marked for rendering.
        if (parameters.TryGetValue<ListSelectionFullscreenItemViewModel>(nameof(ViewModel), out var model) && !EqualityComparer<ListSelectionFullscreenItemViewModel>.Default.Equals(this.ViewModel, model))
        {
            _shouldRender = true;
            // A different model may have a different image, so a previous failure must not keep
            // hiding it.
            _imageLoadingFailed = false;
            if (model is ListSelectionFullscreenRowViewModel rowModel)
            {
                _selected = rowModel.IsSelected;
            }
        }
        else if (model is ListSelectionFullscreenRowViewModel rowModel && _selected != rowModel.IsSelected)
        {
            _shouldRender = true;
            _selected = rowModel.IsSelected;
        }

        // Must come after the flags are set, because the base call assigns the properties and
        // starts the render that consults ShouldRender.
        await base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Blazor ignores this for the very first render, so the initial output appears even though the
    /// flag starts false.
    /// </summary>
    protected override bool ShouldRender()
    {
        return _shouldRender;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        _shouldRender = false;
        base.OnAfterRender(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // View models of any other type produce no markup at all.
        switch (ViewModel)
        {
            case ListSelectionFullscreenCategoryViewModel category:
                __builder.OpenComponent<MudButton>(0);
                __builder.AddComponentParameter(1, "Class", (object)"listSelectionCategoryContainer");
                __builder.AddComponentParameter(2, "id", (object)IndexId);
                // Category clicks go straight to the view model's own handler and do not touch
                // selection or the render flag.
                __builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, category.OnClick));
                __builder.AddComponentParameter(4, "Style", (object)"max-width: 100%;");
                __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenElement(6, "div");
                    __builder2.AddAttribute(7, "class", (object)"listSelectionCategory");
                    __builder2.OpenComponent<MudText>(8);
                    __builder2.AddComponentParameter(9, "Typo", (object)Typo.caption);
                    __builder2.AddComponentParameter(10, "Class", (object)"listSelectionCategoryHeader");
                    __builder2.AddAttribute(11, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.AddContent(12, category.Title);
                    }));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(13, "\r\n        ");
                    __builder2.OpenComponent<MudIcon>(14);
                    // The icon path is picked from the collapsed state, so the header shows two
                    // different shapes for collapsed and expanded.
                    __builder2.AddComponentParameter(15, "Icon", CategoryIcon(category.IsCollapsed));
                    __builder2.AddComponentParameter(16, "Style", "display: inline-block; margin-left: auto; margin-right: 8px");
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
                __builder.AddMarkupContent(17, "\r\n    ");
                // The divider after a category header stands in for the divider that the first row
                // of that category skips.
                __builder.OpenComponent<MudDivider>(18);
                __builder.CloseComponent();
                break;
            case ListSelectionFullscreenRowViewModel itemRow:
                // Rows draw their divider above themselves except the first in a category, which
                // would otherwise double the line under the header.
                if (!itemRow.IsFirstInCategory)
                {
                    __builder.OpenComponent<MudDivider>(19);
                    __builder.CloseComponent();
                }
                __builder.OpenComponent<MudButton>(20);
                __builder.AddComponentParameter(21, "Class", (object)"listSelectionListItemContainer");
                // Selection takes priority over the row color, so a selected colored row shows the
                // active list color instead.
                __builder.AddComponentParameter(22, "Style", ListSelectionListItemStyle(itemRow.IsSelected, itemRow.Color));
                __builder.AddComponentParameter(23, "id", (object)IndexId);
                __builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateSelection));
                __builder.AddAttribute(25, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenElement(26, "div");
                    __builder2.AddAttribute(27, "class", (object)"listSelectionListItem");
                    __builder2.OpenElement(28, "div");
                    __builder2.AddAttribute(29, "class", (object)"blueColor");
                    __builder2.AddAttribute(30, "style", "height: 20px;");
                    __builder2.OpenComponent<MudIcon>(31);
                    __builder2.AddComponentParameter(32, "Size", (object)Size.Small);
                    // The shape depends on both AllowMulti and the selection state; the color is
                    // Primary when selected and Default otherwise.
                    __builder2.AddComponentParameter(33, "Icon", SelectionIcon(itemRow.IsSelected));
                    __builder2.AddComponentParameter(34, "Color", SelectionColor(itemRow.IsSelected));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(35, "\r\n            ");
                    __builder2.OpenElement(36, "div");
                    __builder2.AddAttribute(37, "style", (object)"margin-left: 16px; display: flex;");
                    __builder2.OpenElement(38, "div");
                    __builder2.AddAttribute(39, "style", (object)"float: left");
                    __builder2.OpenElement(40, "div");
                    // Yields a colored side strip only when MakeItemStyleSpace is true; otherwise
                    // this div gets an empty style.
                    __builder2.AddAttribute(41, "style", (object)ListSelectionItemStyle(itemRow.Color));
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    if (itemRow.ContainsImages)
                    {
                        __builder2.OpenElement(42, "div");
                        __builder2.AddAttribute(43, "class", (object)"listSelectionImageContainer");
                        // A URL source is preferred; the file source is only used when no URL is
                        // present, and with neither the container stays empty.
                        if (itemRow.UrlSource.TryGetValue(out var url))
                        {
                            // After a failed load the img is swapped for an error icon. It comes
                            // back when a different view model arrives, which clears the flag.
                            if (_imageLoadingFailed)
                            {
                                __builder2.OpenElement(44, "div");
                                __builder2.AddAttribute(45, "class", (object)"listSelectionErrorImage");
                                __builder2.OpenComponent<MudIcon>(46);
                                __builder2.AddComponentParameter(47, "Icon", (object)"<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.150 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>");
                                __builder2.CloseComponent();
                                __builder2.CloseElement();
                            }
                            else
                            {
                                __builder2.OpenElement(48, "img");
                                __builder2.AddAttribute(49, "src", (object)url);
                                // These callbacks target this component, so after each handler
                                // Blazor re-renders it subject to ShouldRender.
                                __builder2.AddAttribute(50, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
                                __builder2.AddAttribute(51, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
                                __builder2.AddAttribute(52, "class", (object)"listSelectionImage");
                                __builder2.CloseElement();
                            }
                        }
                        else if (itemRow.FileSource.TryGetValue(out var func))
                        {
                            // The image-producing function is handed over as is; loading and its
                            // error display happen inside ImagePreview.
                            __builder2.OpenComponent<ImagePreview>(53);
                            __builder2.AddComponentParameter(54, "GetImageTaskToDisplay", func);
                            __builder2.AddComponentParameter(55, "ImageLoadingFailedWrapperCssClass", (object)"listSelectionErrorImage");
                            __builder2.AddComponentParameter(56, "CssClass", (object)"listSelectionImage");
                            __builder2.CloseComponent();
                        }
                        __builder2.CloseElement();
                    }
                    __builder2.OpenElement(57, "div");
                    __builder2.AddAttribute(58, "class", (object)"listSelectionItemTextContainer");
                    __builder2.OpenComponent<MudText>(59);
                    __builder2.AddComponentParameter(60, "Typo", (object)Typo.body1);
                    __builder2.AddAttribute(61, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.AddContent(62, itemRow.LargeText);
                    }));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(63, "\r\n                    ");
                    __builder2.OpenComponent<MudText>(64);
                    __builder2.AddComponentParameter(65, "Typo", (object)Typo.body2);
                    __builder2.AddAttribute(66, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.AddContent(67, itemRow.SmallText);
                    }));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
                break;
        }
    }

    /// <summary>
    /// Category view models never reach here because only row buttons wire this handler, and the
    /// type test guards it anyway.
    /// </summary>
    private void UpdateSelection()
    {
        if (ViewModel is ListSelectionFullscreenRowViewModel rowViewModel)
        {
            ChangeSelection(rowViewModel);
            // The click's EventCallback triggers a re-render of this component afterwards; without
            // this flag ShouldRender would suppress it.
            _shouldRender = true;
        }
    }

    /// <summary>
    /// Returns the style for the thin color strip. Example: with MakeItemStyleSpace true and a
    /// color present, the result is a 5px wide full-height bar with that color as background; with
    /// no color it keeps the size but has no background.
    /// </summary>
    private string ListSelectionItemStyle(IMaybe<ElbeRix.Flow.Client.Presenter.Values.ColorCode> selectionColor)
    {
        if (!MakeItemStyleSpace) { return string.Empty; }
        if (selectionColor.TryGetValue(out var color))
        {
            return $"height: 100%; width: 5px; margin-right: 8px; background-color: {color.ToWebColor()}; border-radius: 1px";
        }
        else
        {
            return "height: 100%; width: 5px; margin-right: 8px; border-radius: 1px";
        }
    }

    /// <summary>
    /// Returns the button background: the active list color when selected, else the row color's
    /// string form, else an empty style.
    /// </summary>
    private static string ListSelectionListItemStyle(bool isSelected, IMaybe<ElbeRix.Flow.Client.Presenter.Values.ColorCode> color)
    {
        if (isSelected)
        {
            return "transition: 0.1s; background-color: var(--nc-list-active-color);";
        }
        if (color.TryGetValue(out var col))
        {
            return $"background-color: {col}";
        }
        return string.Empty;
    }

    private static string CategoryIcon(bool collapsed)
    {
        return collapsed ? "<path d=\"M8.12 9.29 12 13.17l3.88-3.88c.39-.39 1.02-.39 1.41 0 .39.39.39 1.02 0 1.41l-4.59 4.59c-.39.39-1.02.39-1.41 0L6.7 10.7c-.39-.39-.39-1.02 0-1.41.39-.38 1.03-.39 1.42 0z\"/>" : "<path d=\"M8.12 14.71 12 10.83l3.88 3.88c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L12.7 8.71c-.39-.39-1.02-.39-1.41 0L6.7 13.3c-.39.39-.39 1.02 0 1.41.39.38 1.03.39 1.42 0z\"/>";
    }

    private static Color SelectionColor(bool isSelected) => isSelected ? Color.Primary : Color.Default;

    /// <summary>
    /// Single selection uses one pair of icons and multi selection another, each pair having a
    /// selected and an unselected variant.
    /// </summary>
    private string SelectionIcon(bool isSelected)
    {
        if (!AllowMulti) { return CheckBoxSingleSelectIcon(isSelected); }
        return CheckBoxMultiSelectIcon(isSelected);
    }

    private static string CheckBoxSingleSelectIcon(bool isSelected)
    {
            return isSelected ? "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><circle cx=\"12\" cy=\"12\" r=\"5\"/>" : "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";

    }

    private static string CheckBoxMultiSelectIcon(bool isSelected)
    {
        return isSelected ? "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-8.29 13.29c-.39.39-1.02.39-1.41 0L5.71 12.7c-.39-.39-.39-1.02 0-1.41.39-.39 1.02-.39 1.41 0L10 14.17l6.88-6.88c.39-.39 1.02-.39 1.41 0 .39.39.39 1.02 0 1.41l-7.58 7.59z\"/>" : "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 19H6c-.55 0-1-.45-1-1V6c0-.55.45-1 1-1h12c.55 0 1 .45 1 1v12c0 .55-.45 1-1 1zm1-16H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>";
    }

    /// <summary>
    /// Swaps the img for the error icon on the next render and forces that render.
    /// </summary>
    private void HandleImageLoadingFailed()
    {
        _imageLoadingFailed = true;
        _shouldRender = true;
    }

    /// <summary>
    /// Renders again only when a failure had been shown. Example: flag true gives one render with
    /// the flag cleared; flag false leaves _shouldRender false and skips rendering.
    /// </summary>
    private void ResetImageLoadingFailedState()
    {
        _shouldRender = _imageLoadingFailed;
        _imageLoadingFailed = false;
    }
}
