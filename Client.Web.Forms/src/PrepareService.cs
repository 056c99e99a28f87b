/*
 * Does the one-time startup of the Blazor-hosted client. It builds the composition service and a
 * real ViewInjector, then starts the browser-side helper services in parallel. It then installs
 * the injector into ViewInjectorManager, checks the auth state, and connects the Windows link to
 * the link writer. Started becomes true only after every step has finished, so later calls return
 * at once. A call that throws leaves Started false, and the next call runs every step again.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Client.Core;
using Client.Core.Session;
using Client.Shared.Composition;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Runtime;

namespace Client.Web.Forms;

public class PrepareService : IPrepareService
{
    private readonly IStorageFactory<BlazorStorageResolver> _storageFactory;
    private readonly IInjectorResolver _injectorResolver;
    private readonly WindowSizeManagerService _windowSizeManagerService;
    private readonly KeyEventService _keyEventService;
    private readonly ImagePreviewService _imagePreviewService;
    private readonly FocusManager _focusManager;
    private readonly ITextMeasurerProvider _textMeasurerProvider;
    private readonly TextAreaResizerService _textAreaResizerService;
    private readonly IViewInjector _viewInjector;
    private readonly INavigationManager _navigationManager;
    private readonly IDialogService _dialogService;
    private readonly ClipboardScriptHelper _clipboardScriptHelper;
    private readonly WindowsLinkService _windowsLinkService;

    /// <summary>
    /// The constructor only stores its dependencies; all the work waits for PrepareAsync because
    /// the setup steps are asynchronous.
    /// </summary>
    public PrepareService(
        IStorageFactory<BlazorStorageResolver> storageFactory,
        IInjectorResolver injectorResolver,
        WindowSizeManagerService windowSizeManagerService,
        KeyEventService keyEventService,
        ImagePreviewService imagePreviewService,
        FocusManager focusManager,
        ITextMeasurerProvider textMeasurerProvider,
        TextAreaResizerService textAreaResizerService,
        IViewInjector viewInjector,
        INavigationManager navigationManager,
        IDialogService dialogService,
        ClipboardScriptHelper clipboardScriptHelper, 
        WindowsLinkService windowsLinkService)
    {
        _storageFactory = storageFactory;
        _injectorResolver = injectorResolver;
        _windowSizeManagerService = windowSizeManagerService;
        _keyEventService = keyEventService;
        _imagePreviewService = imagePreviewService;
        _focusManager = focusManager;
        _textMeasurerProvider = textMeasurerProvider;
        _textAreaResizerService = textAreaResizerService;
        _viewInjector = viewInjector;
        _navigationManager = navigationManager;
        _dialogService = dialogService;
        _clipboardScriptHelper = clipboardScriptHelper;
        _windowsLinkService = windowsLinkService;
    }

    public bool Started { get; private set; }

    public async Task PrepareAsync()
    {
        if (Started) return;

        var installation = Installation.Live;

        // Builds the composition for the live installation, the one the desktop client runs against unless
        // the login's hidden selector picks another, with the web client type.
        var compositionService = await CompositionServiceFactory.Create(
            _storageFactory,
            _injectorResolver,
            installation,
            ClientType.Web);

        var realInjector = new ViewInjector(compositionService, _navigationManager, _dialogService);

        // The seven setups run at the same time. If any of them fails, WhenAll throws and the rest
        // of the method is skipped.
        await Task.WhenAll(
            _windowSizeManagerService.Initialize().AsTask(),
            _keyEventService.Initialize().AsTask(),
            _focusManager.Setup(),
            _imagePreviewService.Setup(),
            _textAreaResizerService.Setup(),
            _textMeasurerProvider.Setup(),
            _clipboardScriptHelper.Setup());

        // The real injector is handed over only when the injected IViewInjector is a
        // ViewInjectorManager; otherwise the injected one is used as it is.
        if (_viewInjector is ViewInjectorManager svim)
            svim.Set(realInjector);

        // The auth state is checked only after the injector has been installed.
        realInjector.CheckRegularAuthState();

        // The current link is applied once. The handler registered next applies every later change
        // through the same link writer.
        if (_windowsLinkService.GetLink().TryGetValue(out var link))
            _viewInjector.GetLinkWriter().SetLink(link);

        _windowsLinkService.SetOnLinkChangedHandler(link => {
            _viewInjector.GetLinkWriter().SetLink(link);
        });

        Started = true;
    }
}
