using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Components

{
    /// <summary>
    /// Shows a preview image
    /// </summary>
    public class ImagePreview : ComponentBase
    {
        /// <summary>
        /// Css class for the flex wrapper shown when loading the image has failed.
        /// </summary>
        [Parameter]
        public string ImageLoadingFailedWrapperCssClass { get; set; } = "";

        /// <summary>
        /// Css class for the image element.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = "";

        /// <summary>
        /// Method used to retrieve the image to display asynchronously.
        /// </summary>
        [Parameter]
        public Func<ValueTask<Stream>> GetImageToDisplay { get; set; } = null!;
        
        /// <summary>
        /// Alternative to GetImageToDisplay for a Task-based source. When both are set, both are
        /// loaded after the first render, and the later result decides the failure state.
        /// </summary>
        [Parameter]
        public Func<Task<Stream>> GetImageTaskToDisplay { get; set; } = null!;

        [Inject]
        private ImagePreviewService ImagePreviewService { get; set; } = null!;

        private bool _imageLoadingFailed;
        /// <summary>
        /// The same id goes on the img element and on the fallback icon. The image is given to
        /// ImagePreviewService by this id, so it must stay stable for the component's lifetime.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        [Parameter]
        public EventCallback OnImagePreviewClick { get; set; }

        private bool _shouldRenderImage;
        private bool _loading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Once loading has failed, only the icon is rendered and the img element is gone. It
            // returns only through a successful reload in OnAfterRenderAsync.
            if (_imageLoadingFailed)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", ImageLoadingFailedWrapperCssClass);
                builder.OpenComponent<MudIcon>(2);
                builder.AddComponentParameter(3, "id", _id);
                builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                // The Replace calls run on every render and rewrite two number tokens in the path
                // data before it reaches MudIcon.
                builder.AddComponentParameter(5, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.730l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.790-4 4-4h1.73z\"/>".Replace("11.730l", "11.73l").Replace("1.790-4", "1.79-4"));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // The img has no src attribute here. Its content is supplied after render through
            // ImagePreviewService using the element id.
            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "id", _id);
            builder.AddAttribute(8, "class", CssClass);
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            // A browser load error switches to the icon fallback on the next render.
            builder.AddAttribute(10, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
            builder.AddAttribute(11, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
            builder.CloseElement();
        }
        
        /// <summary>
        /// The image can only be pushed after the element exists, so this runs after render. It
        /// runs on the first render, or after ForceImageLoad has set _shouldRenderImage.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            bool success; 
            // One load at a time: loads at once race to the picture, and the one whose decoding another's picture cuts
            // off shows the icon for good. A load asked for meanwhile runs at the render after this one.
            if ((firstRender || _shouldRenderImage) && GetImageToDisplay != null && !_loading)
            {
                _loading = true;
                _shouldRenderImage = false;
                success = await ImagePreviewService.ShowImage(_id.ToString(), GetImageToDisplay);
                _loading = false;
                // StateHasChanged below re-renders, so the img or the icon is swapped to match the
                // result.
                _imageLoadingFailed = !success;
                await InvokeAsync(StateHasChanged);
            }

            if ((firstRender || _shouldRenderImage) && GetImageTaskToDisplay != null)
            {
                success = await ImagePreviewService.ShowImageTask(_id.ToString(), GetImageTaskToDisplay);
                _imageLoadingFailed = !success;
                _shouldRenderImage = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Forces the component to load the image and show it again.
        /// </summary>
        public void ForceImageLoad()
        {
            // Nothing re-renders here. The reload waits for the next render of this component, so
            // callers must cause one.
            _shouldRenderImage = true;
        }

        private void OnClick()
        {
            // The returned task is not awaited, so exceptions from the callback are not observed
            // here.
            OnImagePreviewClick.InvokeAsync();
        }

        private void HandleImageLoadingFailed()
        {
            _imageLoadingFailed = true;
        }

        private void ResetImageLoadingFailedState()
        {
            _imageLoadingFailed = false;
        }
    }
}
