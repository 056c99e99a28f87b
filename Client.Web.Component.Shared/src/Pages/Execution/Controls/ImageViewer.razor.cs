/*
 * Shows an image preview that opens into a full-screen overlay. The image comes either from the
 * view model's URI or from its icon file, and a placeholder icon is shown when neither is
 * available or the image fails to load. Clicking the preview or the close button, or pressing
 * Escape in the overlay, flips the view model's IsFullScreen and reports the new scrollbar state
 * to the parent through ScrollbarVisibility. Rendering is gated by _shouldRender, which is cleared
 * after every render. Only toggles, view-model or property changes and image-load results set it
 * again, so other parent re-renders skip the tree. While the overlay is visible, each render moves
 * focus to the captured close button.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class ImageViewer : BaseControl<ImageViewerViewModel>
{
    /// <summary>
    /// SVG path markup passed to MudIcon as its Icon; every placeholder branch uses it.
    /// </summary>
    private const string ImageUnavailableIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>";
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm4.3 14.3c-.39.39-1.02.39-1.41 0L12 13.41 9.11 16.3c-.39.39-1.02.39-1.41 0-.39-.39-.39-1.02 0-1.41L10.59 12 7.7 9.11c-.39-.39-.39-1.02 0-1.41.39-.39 1.02-.39 1.41 0L12 10.59l2.89-2.89c.39-.39 1.02-.39 1.41 0 .39.39.39 1.02 0 1.41L13.41 12l2.89 2.89c.38.38.38 1.02 0 1.41z\"/>";

    /// <summary>
    /// Starts true so the first render happens; OnAfterRenderAsync clears it after every render.
    /// </summary>
    private bool _shouldRender = true;
    /// <summary>
    /// Filled by the reference capture inside whichever overlay was built; both focus methods call
    /// FocusAsync on it.
    /// </summary>
    private MudIconButton _imageViewerCloseButton;
    /// <summary>
    /// Shared by the preview and overlay images in the URI branch, so a failure in either swaps
    /// both for the placeholder.
    /// </summary>
    private bool _imageLoadingFailed;

    /// <summary>
    /// Receives false when the overlay opens and true when it closes, so the parent can hide or
    /// restore its scrollbar.
    /// </summary>
    [Parameter, EditorRequired]
    public EventCallback<bool> ScrollbarVisibility { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        // The URI branch takes precedence; IconFile is only tried when ValidUri is false or
        // ImageUri holds no value.
        if (model.ValidUri && model.ImageUri.TryGetValue(out var imageUri))
        {
            if (_imageLoadingFailed)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "imageViewerErrorImage");
                builder.OpenComponent<MudIcon>(2);
                builder.AddComponentParameter(3, "Icon", ImageUnavailableIcon);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(4, "img");
                builder.AddAttribute(5, "src", imageUri);
                // onerror sets the failure flag and forces a re-render; onload clears the flag.
                builder.AddAttribute(6, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
                builder.AddAttribute(7, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
                builder.AddAttribute(8, "class", "imageViewerPreview");
                builder.AddAttribute(9, "alt", "image");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleOverlay));
                builder.CloseElement();
            }

            builder.OpenComponent<MudOverlay>(11);
            // Bound to IsFullScreen, so the overlay appears once ToggleOverlay flips the flag and
            // the component re-renders.
            builder.AddComponentParameter(12, "Visible", model.IsFullScreen);
            builder.AddComponentParameter(13, "Class", "imageViewerOverlay");
            // Escape key releases bubbling up to the overlay close it through LogKeyPressed.
            builder.AddComponentParameter(14, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, LogKeyPressed));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenElement(16, "div");
                overlay.AddAttribute(17, "class", "imageViewerContainer");
                // A click anywhere in the container moves focus back to the close button, so later
                // key events start inside the overlay.
                overlay.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickImageViewer));

                if (_imageLoadingFailed)
                {
                    overlay.OpenElement(19, "div");
                    overlay.AddAttribute(20, "class", "imageViewerErrorImage");
                    overlay.OpenComponent<MudIcon>(21);
                    overlay.AddComponentParameter(22, "Icon", ImageUnavailableIcon);
                    overlay.CloseComponent();
                    overlay.CloseElement();
                }
                else
                {
                    overlay.OpenElement(23, "img");
                    overlay.AddAttribute(24, "src", imageUri);
                    overlay.AddAttribute(25, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
                    overlay.AddAttribute(26, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
                    overlay.AddAttribute(27, "class", "imageViewerImage");
                    overlay.AddAttribute(28, "alt", "image");
                    overlay.CloseElement();
                }

                overlay.OpenComponent<MudIconButton>(29);
                overlay.AddComponentParameter(30, "Icon", CloseIcon);
                overlay.AddComponentParameter(31, "Size", Size.Large);
                overlay.AddComponentParameter(32, "Class", "imageViewerCloseButton");
                overlay.AddComponentParameter(33, "Edge", Edge.Start);
                overlay.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleOverlay));
                overlay.AddComponentParameter(35, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ControlFocused));
                overlay.AddComponentReferenceCapture(36, reference => _imageViewerCloseButton = (MudIconButton)reference);
                overlay.CloseComponent();
                overlay.CloseElement();
            }));
            builder.CloseComponent();
            // Returning here keeps the IconFile branch and the fallback placeholder from also
            // rendering.
            return;
        }

        // ImagePreview loads the image and shows its own failure wrapper, so _imageLoadingFailed
        // plays no part in this branch.
        if (model.IconFile.TryGetValue(out var image))
        {
            builder.OpenComponent<ImagePreview>(37);
            builder.AddComponentParameter(38, "GetImageTaskToDisplay", image);
            builder.AddComponentParameter(39, "CssClass", "imageViewerPreview");
            builder.AddComponentParameter(40, "ImageLoadingFailedWrapperCssClass", "imageViewerErrorImage");
            builder.AddComponentParameter(41, "OnImagePreviewClick", EventCallback.Factory.Create(this, ToggleOverlay));
            builder.CloseComponent();
            builder.AddMarkupContent(42, "\r\n        ");

            builder.OpenComponent<MudOverlay>(43);
            builder.AddComponentParameter(44, "Visible", model.IsFullScreen);
            builder.AddComponentParameter(45, "Class", "imageViewerOverlay");
            builder.AddComponentParameter(46, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, LogKeyPressed));
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(overlay =>
            {
                overlay.OpenElement(48, "div");
                overlay.AddAttribute(49, "class", "imageViewerContainer");
                overlay.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickImageViewer));

                overlay.OpenComponent<ImagePreview>(51);
                overlay.AddComponentParameter(52, "GetImageTaskToDisplay", image);
                overlay.AddComponentParameter(53, "CssClass", "imageViewerImage");
                overlay.AddComponentParameter(54, "ImageLoadingFailedWrapperCssClass", "imageViewerErrorImage");
                overlay.CloseComponent();
                overlay.AddMarkupContent(55, "\r\n                ");

                overlay.OpenComponent<MudIconButton>(56);
                overlay.AddComponentParameter(57, "Icon", CloseIcon);
                overlay.AddComponentParameter(58, "Size", Size.Large);
                overlay.AddComponentParameter(59, "Class", "imageViewerCloseButton");
                overlay.AddComponentParameter(60, "Edge", Edge.Start);
                overlay.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleOverlay));
                overlay.AddComponentParameter(62, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ControlFocused));
                overlay.AddComponentReferenceCapture(63, reference => _imageViewerCloseButton = (MudIconButton)reference);
                overlay.CloseComponent();
                overlay.CloseElement();
            }));
            builder.CloseComponent();
            return;
        }

        // With neither a usable URI nor an icon file, only the placeholder is drawn and there is
        // no overlay to open.
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "imageViewerErrorImage");
        builder.OpenComponent<MudIcon>(66);
        builder.AddComponentParameter(67, "Icon", ImageUnavailableIcon);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override bool ShouldRender()
    {
        return _shouldRender;
    }

    /// <summary>
    /// Takes the callback straight from the incoming parameters, keeping the previous one when the
    /// parent omits it, then lets the base class process the full set.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        if (parameters.TryGetValue<EventCallback<bool>>(nameof(ScrollbarVisibility), out var scrollbarVisibility))
        {
            ScrollbarVisibility = scrollbarVisibility;
        }

        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// If the component detaches while the overlay is open, the parent is told to show its
    /// scrollbar again so the page is not left without one; the call is not awaited.
    /// </summary>
    protected override void UnregisterEvents(ImageViewerViewModel model)
    {
        if (model.IsFullScreen)
        {
            ScrollbarVisibility.InvokeAsync(true);
        }
    }

    /// <summary>
    /// Focus moves on every render while the overlay is open, not only on the first one. Clearing
    /// _shouldRender afterwards means the next render needs one of the handlers below to set it
    /// again.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (TryGetViewModel(out var model) && model.IsFullScreen)
        {
            await FocusOnImageViewer();
        }

        _shouldRender = false;
        await base.OnAfterRenderAsync(firstRender);
    }

    private ValueTask FocusOnImageViewer()
    {
        return _imageViewerCloseButton.FocusAsync();
    }

    private async void OnClickImageViewer()
    {
        await _imageViewerCloseButton.FocusAsync();
    }

    /// <summary>
    /// Example: with IsFullScreen false, the flag becomes true, a render is requested and the
    /// parent receives false to hide its scrollbar. Toggling back sends true. ControlFocused runs
    /// before the flip.
    /// </summary>
    private async void ToggleOverlay()
    {
        if (!this.TryGetViewModel(out var model))
        {
            return;
        }

        ControlFocused();
        model.IsFullScreen = !model.IsFullScreen;
        _shouldRender = true;
        await ScrollbarVisibility.InvokeAsync(!model.IsFullScreen);
    }

    /// <summary>
    /// A new view model starts without the previous image's failure state and always re-renders.
    /// </summary>
    protected override void ViewModelChanged(ImageViewerViewModel model)
    {
        _imageLoadingFailed = false;
        _shouldRender = true;
    }

    /// <summary>
    /// Only an ImageUri change clears the failure flag, so the new address is tried again; any
    /// property change re-renders.
    /// </summary>
    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ImageViewerViewModel.ImageUri))
        {
            _imageLoadingFailed = false;
        }

        _shouldRender = true;
        base.OnPropertyChanged(sender, e);
    }

    /// <summary>
    /// Only Escape reacts, and only while the overlay is open. Closing goes through ToggleOverlay,
    /// so the scrollbar is restored as well.
    /// </summary>
    private void LogKeyPressed(KeyboardEventArgs eventArgs)
    {
        if (eventArgs.Key == "Escape")
        {
            if(!TryGetViewModel(out var model) || !model.IsFullScreen)
            {
                return;
            }

            ToggleOverlay();
        }
    }

    private void HandleImageLoadingFailed()
    {
        _imageLoadingFailed = true;
        _shouldRender = true;
    }

    /// <summary>
    /// Example: a normal load with the flag already false leaves _shouldRender false and skips a
    /// re-render. If the flag was true, the component re-renders so the placeholder is replaced by
    /// the image.
    /// </summary>
    private void ResetImageLoadingFailedState()
    {
        _shouldRender = _imageLoadingFailed;
        _imageLoadingFailed = false;
    }
}
