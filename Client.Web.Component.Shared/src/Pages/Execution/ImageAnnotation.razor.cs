/*
 * Shows an image from AnnotationViewModel in a Syncfusion image editor so it can be annotated,
 * then hands the edited image back for saving. On initialization the component subscribes to
 * OnStarted, loads a JavaScript module and then calls Start, so both the handler and the module
 * are ready when Started runs. Started turns the view model's stream into a URL through the
 * module's get function and opens it in the editor. The toolbar mixes two custom items, whose Ids
 * ToolbarItemClicked maps to save and cancel, with built-in editor tools. On disposal the
 * component unsubscribes, asks the module to remove the URL it created and disposes the module.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.ImageEditor;
using Syncfusion.Blazor.Navigations;

namespace Client.Web.Component.Shared.Pages.Execution;

public class ImageAnnotation : ComponentBase, IAsyncDisposable
{
    [Inject]
    private IJSRuntime Js{ get; set; }=null!;
    
    [Parameter,Required]
    public Action CloseAction { get; set; } = null!;

    [Parameter,Required]
    public AnnotationViewModel ViewModel { get; set; } = null!;
    
    private string? _url;
    private IJSObjectReference? _module;
    /// <summary>
    /// Assigned by the component reference capture in BuildRenderTree, so it is set only once the
    /// editor has been rendered.
    /// </summary>
    private SfImageEditor? _imageEditor;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfImageEditor>(0);
        builder.AddComponentParameter(1, "Height", "calc(100vh - var(--mud-appbar-height) - 32px)");
        builder.AddComponentParameter(2, "Toolbar", _customToolBar);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ImageEditorEvents>(4);
            content.AddComponentParameter(5, "ToolbarItemClicked", EventCallback.Factory.Create<ClickEventArgs>(this, new Action<ClickEventArgs>(ToolbarItemClicked)));
            content.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(6, value => _imageEditor = (SfImageEditor)value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before Start means an OnStarted raised during Start still reaches Started.
        ViewModel.OnStarted += Started;
        
        // _module is assigned before Start is called because Started dereferences it without a
        // null check.
        var module=await Js.InvokeAsync<IJSObjectReference>("import", "./_content/Client.Web.Component.Shared/ImageEditorModule.js");
        
        _module = module;
        
        ViewModel.Start();
    }
    
    private async void Started(object? sender, EventArgs e)
    {
        if (ViewModel.Value == null)
            return;
        // The stream stays open until the end of this handler, after the module has read it
        // through the DotNetStreamReference and the editor has opened the resulting URL.
        await using var stream = await ViewModel.Value();
        
        var uri=await _module!.InvokeAsync<string>("get", new DotNetStreamReference(stream!));
        _url = uri;
        await _imageEditor!.OpenAsync(_url!, true, "", -1, -1);
        
        // The handler can run outside the renderer's context, so the re-render is dispatched
        // through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }
    
    /// <summary>
    /// The first two entries are custom items whose Ids must match the strings checked in
    /// ToolbarItemClicked; the named entries select the editor's built-in tools, and clicks on them
    /// do not match either check here.
    /// </summary>
    private readonly List<ImageEditorToolbarItemModel> _customToolBar =
    [
        new()
        {
            TooltipText = "Cancel",
            Align = ItemAlign.Center,
            SuffixIcon = "e-icons e-close",
            Id = "FlowAnnotationCancel"
        },
        new()
        {
            TooltipText = "Save",
            Align = ItemAlign.Center,
            SuffixIcon = "e-icons e-save",
            Id = "FlowAnnotationSave"
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Zoom",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Crop",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Annotation",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Finetune",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Filter",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Frame",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Resize",

        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Confirm",
        },
        new ImageEditorToolbarItemModel()
        {
            Name = "Reset"
        }
    ];

    
    private void ToolbarItemClicked(ClickEventArgs args)
    {
        if(args.Item.Id=="FlowAnnotationSave")
            SaveChanges();
        else if(args.Item.Id=="FlowAnnotationCancel")
            CloseAction.Invoke();
    }

    private async void SaveChanges()
    {
        // Reads the editor's non-public dataId field by reflection and passes it to the module's
        // setFileInfo. If no such field exists, that step is skipped and the save still goes
        // ahead.
        FieldInfo? fieldInfo = typeof(SfImageEditor).GetField("dataId", BindingFlags.Instance | BindingFlags.NonPublic);
        if (fieldInfo != null)
        {
            var dataId = fieldInfo.GetValue(_imageEditor) as string;
            await _module!.InvokeVoidAsync("setFileInfo", dataId, "image", "img");
        }
        
        // The view model receives a function rather than the image data, so the bytes are fetched
        // from the editor only when the view model calls it.
        ViewModel.Save(GetImageStream);
    }
    
    private async Task<Stream> GetImageStream()
    {
        var data=await _imageEditor!.GetImageDataAsync();
        // The MemoryStream wraps the editor's image bytes and is returned unread, so whoever calls
        // the function owns and disposes it.
        var stream=new MemoryStream(data);
        return stream;
    }
    
    public async ValueTask DisposeAsync()
    {
        ViewModel.OnStarted-=Started;
        // The module is asked to remove the URL only when both a URL was produced and the module
        // was loaded; otherwise there is nothing to remove.
        if (_url != null && _module!=null)
        {
            await _module.InvokeVoidAsync("remove", _url);
        }
        _module?.DisposeAsync();
    }
}
