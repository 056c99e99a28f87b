/*
 * On each parameter set, checks whether the logo source is available and keeps its Open delegate
 * as the image opener only if it is. Force-image notifications go to the held ImagePreview, and
 * Dispose unsubscribes the same handler.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Components;

public partial class OrganizationLogoView: ComponentBase, IDisposable
{
    [Parameter, EditorRequired]
    public OrganizationLogoSource Image { get; set; } = null!;
    
    [Parameter]
    public ISubscriber? OnForceImage { get; set; }

    [Parameter, EditorRequired]
    public string OrganizationShortName { get; set; } = "N/A";

    [Parameter]
    public Size ProgressCircleSize { get; set; } = Size.Large;
    
    [Parameter]
    public string ImagePreviewClass { get; set; } = "organizationLogo";
    
    [Parameter]
    public int LogoComponentSize { get; set; } = 64;
    
    [Parameter]
    public bool IsLoading { get; set; } = false!;

    /// <summary>
    /// A null Image counts as not loading.
    /// </summary>
    private bool ShowSpinner => IsLoading || Image?.IsLoading == true;

    protected override void OnInitialized()
    {
        OnForceImage?.Subscribe(ForceImageReRender);

        base.OnInitialized();
    }

    private ImagePreview? _imagePreview;

    protected override async Task OnParametersSetAsync()
    {
        // Without a source there is nothing to open.
        if (Image is null)
        {
            _available = false;
            _opener = null;
        }
        else 
        {
            var awaited = await Image.IsAvailable();
            _available = awaited;
            _opener = _available ? Image.Open : null;
        }
    }
    
    private bool _available;
    private Func<ValueTask<Stream>>? _opener;
    private void ForceImageReRender()
    {
        // Does nothing when no preview is held; ForceImageLoad only marks the image to be loaded
        // again on a later render.
        _imagePreview?.ForceImageLoad();
    }

    public void Dispose()
    {
        OnForceImage?.Unsubscribe(ForceImageReRender);
    }
}
