// Stands in for Microsoft.AspNetCore.Components.WebView.WindowsForms' BlazorWebView: a Windows Forms control
// holding a WebView2 that shows the host page and runs the root components through a WebViewManager.
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

public class BlazorWebView : ContainerControl
{
    private WebView2WebViewManager? _manager;

    public BlazorWebView()
    {
        WebView = new WebView2 { Dock = DockStyle.Fill };
        Controls.Add(WebView);
        RootComponents = new RootComponentsCollection(this);
    }

    /// <summary>The WebView2 control that shows the page.</summary>
    public WebView2 WebView { get; }

    /// <summary>The host page, relative to the application's folder (e.g. wwwroot\index.html).</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string? HostPage { get; set; }

    public RootComponentsCollection RootComponents { get; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IServiceProvider Services { get; set; } = null!;

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        StartAsync();
    }

    /// <summary>Starts the page once the handle, the host page and the services are there.</summary>
    private async void StartAsync()
    {
        if (_manager != null || !IsHandleCreated || HostPage == null || Services == null)
            return;
        var hostPage = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, HostPage));
        var contentRoot = Path.GetDirectoryName(hostPage)!;
        var fileProvider = new PhysicalFileProvider(contentRoot);
        _manager = new WebView2WebViewManager(WebView, Services, new WindowsFormsDispatcher(this), fileProvider,
            RootComponents.JSComponents, Path.GetFileName(hostPage));
        await _manager.AttachAsync();
        foreach (var component in RootComponents)
            await _manager.AddRootComponentAsync(component.ComponentType, component.Selector, ParameterView.Empty);
        _manager.Navigate("/");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _manager?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        base.Dispose(disposing);
    }

    /// <summary>The components to put on the page, each at its CSS selector.</summary>
    public class RootComponentsCollection : List<RootComponent>
    {
        private readonly BlazorWebView _owner;

        internal RootComponentsCollection(BlazorWebView owner)
        {
            _owner = owner;
        }

        internal JSComponentConfigurationStore JSComponents { get; } = new();

        public void Add<TComponent>(string selector) where TComponent : IComponent
        {
            Add(new RootComponent(selector, typeof(TComponent)));
            _owner.StartAsync();
        }
    }
}

public record RootComponent(string Selector, Type ComponentType);
