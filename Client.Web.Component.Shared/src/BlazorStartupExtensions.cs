/*
 * Registers the Blazor client's services in the dependency-injection container through one
 * extension method on IServiceCollection. It covers UI libraries, shared state, browser helper
 * services, presenters, localized string sets and view models. Many presenters and string sets are
 * not built by the container. Instead, factory lambdas fetch them from the singleton
 * IViewInjector, which makes that injector the hub most later registrations lean on. Nothing is
 * resolved during registration, so order only matters where the same service type is registered
 * more than once.
 */
using System;
using Client.Web.Component.Shared.Misc.Locale;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Components.CustomDataGrid;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Portal;
using Client.Web.Component.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using Syncfusion.Blazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Settings;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using Client.Shared.Composition;


namespace Client.Web.Component.Shared
{
    /// <summary>
    /// Holds only the startup extension. Call it once on the application's service collection
    /// before the provider is built.
    /// </summary>
    public static class BlazorStartupExtensions
    {
        /// <summary>
        /// Every factory lambda below runs at resolve time, not here. A lambda that needs a service
        /// registered further down still works, as long as that service is registered by the time
        /// the provider is built.
        /// </summary>
        public static void Configure(this IServiceCollection services)
        {
            // These three registrations wire in MudBlazor, IMemoryCache and Syncfusion. Components
            // from those libraries fail to resolve their own services unless these calls have run.
            services.AddMudServices();
            services.AddMemoryCache();
            services.AddSyncfusionBlazor();

            // Core dependencies shared across the application
            services.AddSingleton(TimeProvider.System);
            // Most factory lambdas below call GetService<IViewInjector>() and dereference the
            // result directly. If this registration is removed, GetService returns null and each
            // of those lambdas throws when it is resolved. Being a singleton, the same injector
            // instance serves every factory.
            services.AddSingleton<IViewInjector, ViewInjectorManager>();
            services.AddTransient<ExecutionFactory>();
            services.AddTransient<NavAppElementViewFactory>();
            // EnvironmentSelection is not constructed by the container. Each resolve asks the
            // injector's GetEnvironmentSelector for it.
            services.AddTransient<EnvironmentSelection>(provider => provider.GetService<IViewInjector>().GetEnvironmentSelector());

            // Web-specific implementations
            services.AddScoped<IInjectorResolver, BlazorInjectorResolver>();
            // Scoped services get one instance per container scope, shared by everything resolved
            // within that scope.
            services.AddScoped<INavigationManager, ClientNavigationManager>();
            services.AddScoped<ScrollLockService>();
            services.AddScoped<CheckDeviceService>();
            services.AddScoped<MeasureLineCountService>();
            services.AddScoped<CameraScriptHelper>();
            services.AddScoped<KeyEventService>();
            services.AddScoped<WindowSizeManagerService>();
            services.AddScoped<FocusManager>();
            services.AddScoped<OpenPickerService>();
            services.AddScoped<ImagePreviewService>();
            services.AddScoped<ClipboardScriptHelper>();
            services.AddScoped<TextAreaResizerService>();
            services.AddScoped<MonacoScriptHelper>();
            services.AddScoped<ThemeScriptHelper>();

            // These interface-to-implementation pairs let presenter-layer code depend only on the
            // interfaces. Swapping a web implementation means changing just the second type
            // argument.
            services.AddScoped<IGpsService, LocationService>();
            services.AddScoped<ITextMeasurerProvider, WebTextMeasurerProvider>();
            services.AddScoped<IPortalNavigationHandler, BlazorPortalNavigationHandler>();
            services.AddScoped<ILinkHandlingService, LinkService>();
            services.AddScoped<IColorHelper, ColorHelper>();
            services.AddScoped<IIconSvgHelper, IconSvgHelper>();
            services.AddScoped<IDiagnosticIconHelper, DiagnosticModeIconHelper>();
            services.AddScoped<ILoginLogoHelper, LoginLogoHelper>();
            services.AddScoped<IScreenWidthProvider, ScreenWidthProvider>();
            // StartedExecutionState is scoped. Any singleton registered below that takes it as a
            // constructor dependency is a scoped-from-singleton capture, which the container
            // rejects when scope validation is on.
            services.AddScoped<StartedExecutionState>();
            services.AddScoped<IToastViewer, ToastViewer>();

            // The dispatcher is registered as a concrete singleton first so the next line can
            // forward to it.
            services.AddSingleton<InvokeAsyncDispatcher>();
            // The forwarding lambda makes IUIThreadRunner and InvokeAsyncDispatcher resolve to the
            // same object. A plain AddSingleton<IUIThreadRunner, InvokeAsyncDispatcher>() would
            // instead create a second, separate dispatcher.
            services.AddSingleton<IUIThreadRunner>(provider => provider.GetRequiredService<InvokeAsyncDispatcher>());
            services.AddSingleton(_ => new CultureThreadHandler());
            services.AddSingleton<IExceptionCaughtLogger, ExceptionCaughtLogger>();
            // The factory creates ExecutionRunModeState on first request, and that single instance
            // then serves every later IExecutionRunState request.
            services.AddSingleton<IExecutionRunState>(_ => new ExecutionRunModeState());
            services.AddSingleton<IExecutionStarterState, ExecutionStarterState>();
            services.AddSingleton<IUserStepState, UserStepState>();
            services.AddSingleton<IHomeViewCardFocusState, HomeViewCardFocusState>();
            services.AddSingleton<ISubTaskItemState, SubTaskItemState>();
            // The injector builds this provider only once, on first resolve. All consumers share
            // it from then on.
            services.AddSingleton<IGridRowProvider>(provider => provider.GetService<IViewInjector>().CreateGridRowPerPageProvider());
            services.AddSingleton<IUserStepExpandedProvider>(provider => provider.GetService<IViewInjector>().CreateUserStepExpandedProvider());
            services.AddSingleton<GridCalculatedSizeState>();
            // The lookup is built once from ColumnWebSizeLookup.WebSizeLookup with the argument
            // 1f, and every grid consumer shares that one instance.
            services.AddSingleton<IColumnSizeLookup>(_ => ColumnWebSizeLookup.WebSizeLookup(1f));
            services.AddSingleton<GridColumnSizingCacheService>();
            services.AddSingleton<DiagnosticContainer>();
            services.AddSingleton<PortalContainer>();
            services.AddSingleton<Client.Web.Component.Svgs.Svgs>();
            // One AuthenticationBrowserInvokerHandler is registered here. The next two lines
            // forward both authentication interfaces to it, so invoking and receiving the callback
            // happen on the same object.
            services.AddSingleton<AuthenticationBrowserInvokerHandler>();
            services.AddSingleton<IAuthenticationInvoker>(provider => provider.GetService<AuthenticationBrowserInvokerHandler>());
            services.AddSingleton<IAuthenticationCallbackHandler>(provider => provider.GetService<AuthenticationBrowserInvokerHandler>());
            // As transients, the presenter factories call the injector again on every resolve.
            // Whether that yields a fresh object or a cached one depends on the called Create or
            // Get method.
            services.AddTransient<ILoginViewPresenter>(provider => provider.GetService<IViewInjector>().CreateLoginViewPresenter());
            services.AddTransient<IOrganizationViewPresenter>(provider => provider.GetService<IViewInjector>().CreateOrganizationViewPresenter());
            services.AddTransient<IHomeViewPresenter>(provider => provider.GetService<IViewInjector>().GetHomeViewPresenter());
            services.AddTransient<IHomeNavControllerPresenter>(provider => provider.GetService<IViewInjector>().CreateHomeNavViewPresenter());
            services.AddTransient<ILocalDataViewPresenter>(provider => provider.GetService<IViewInjector>().CreateLocalDataViewPresenter());
            services.AddTransient<ISyncWorkViewPresenter>(provider => provider.GetService<IViewInjector>().CreateSyncWorkViewPresenter());
            services.AddTransient<IMyDataViewPresenter>(provider => provider.GetService<IViewInjector>().CreateMyDataViewPresenter());
            services.AddTransient<IProfileViewPresenter>(provider => provider.GetService<IViewInjector>().CreateProfileViewPresenter());
            services.AddTransient<ISearchViewPresenter>(provider => provider.GetService<IViewInjector>().CreateSearchViewPresenter());
            services.AddTransient<IDiagnosticConnectionPresenter>(provider => provider.GetService<IViewInjector>().GetDiagnosticConnectionPresenter());
            services.AddTransient<IHomeViewStrings>(provider => provider.GetService<IViewInjector>().CreateHomeViewStrings());
            services.AddTransient<IMyDataStrings>(provider => provider.GetService<IViewInjector>().CreateOfflineStrings());
            // IExecutionStrings is registered here and again below. Resolving a single
            // IExecutionStrings returns the last registration, the one backed by
            // CreateExecutionViewStrings. Resolving IEnumerable<IExecutionStrings> returns all
            // three.
            services.AddTransient<IExecutionStrings>(provider => provider.GetService<IViewInjector>().CreateExecutionStrings());
            services.AddTransient<IInboxStrings>(provider => provider.GetService<IViewInjector>().CreateInboxStrings());
            services.AddTransient<IDialogStrings>(provider => provider.GetService<IViewInjector>().CreateDialogStrings());
            services.AddTransient<IGridStrings>(provider => provider.GetService<IViewInjector>().CreateGridStrings());
            services.AddTransient<IDatePickerStrings>(provider => provider.GetService<IViewInjector>().CreateDatePickerStrings());
            services.AddTransient<ISearchViewStrings>(provider => provider.GetService<IViewInjector>().CreateSearchViewStrings());
            services.AddTransient<IFilePreviewStrings>(provider => provider.GetService<IViewInjector>().CreateFilePreviewStrings());
            services.AddTransient<IHomeNavControllerStrings>(provider => provider.GetService<IViewInjector>().CreateHomeNavControllerStrings());
            services.AddTransient<IExecutionStrings>(provider => provider.GetService<IViewInjector>().CreateExecutionStrings());
            services.AddTransient<ISignatureStrings>(provider => provider.GetService<IViewInjector>().CreateSignatureStrings());
            services.AddTransient<ICameraStrings>(provider => provider.GetService<IViewInjector>().CreateCameraStrings());
            services.AddTransient<IUserStepStrings>(provider => provider.GetService<IViewInjector>().CreateUserStepStrings());
            // IKeyboardShortcutsViewStrings is produced by the injector's
            // CreateEnvironmentInfoViewStrings method, not by a method named after the interface.
            services.AddTransient<IKeyboardShortcutsViewStrings>(provider => provider.GetService<IViewInjector>().CreateEnvironmentInfoViewStrings());
            services.AddTransient<IEnvironmentViewStrings>(provider => provider.GetService<IViewInjector>().CreateEnvironmentViewStrings());
            services.AddTransient<IContextualMenuStrings>(provider => provider.GetService<IViewInjector>().CreateContextualMenuStrings());
            services.AddTransient<IOrganizationViewStrings>(provider => provider.GetService<IViewInjector>().CreateOrganizationViewStrings());
            services.AddTransient<IApplicationStrings>(provider => provider.GetService<IViewInjector>().CreateApplicationStrings());
            services.AddTransient<IDiagnosticPanelStrings>(provider => provider.GetService<IViewInjector>().CreateDiagnosticStrings());
            services.AddTransient<IExecutionStrings>(provider => provider.GetService<IViewInjector>().CreateExecutionViewStrings());
            services.AddTransient<IProfileViewStrings>(provider => provider.GetService<IViewInjector>().CreateProfileViewStrings());
            // Each SingleTranslationResolver<T> is scoped, so its injector factory runs once per
            // scope. Unlike the transient string sets above, all consumers in that scope share the
            // one resolver.
            services.AddScoped<SingleTranslationResolver<IHomeViewStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleHomeViewStrings());
            services.AddScoped<SingleTranslationResolver<INavAppExecutionViewStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleNavAppViewStrings());
            services.AddScoped<SingleTranslationResolver<IProfileViewStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleProfileViewStrings());
            // The date-time strings exist only as a scoped SingleTranslationResolver; no transient
            // IDateTimeStrings is registered in this method.
            services.AddScoped<SingleTranslationResolver<IDateTimeStrings>>(provider => provider.GetService<IViewInjector>().CreateDateTimeStrings());
            services.AddScoped<SingleTranslationResolver<IContextualMenuStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleContextualMenuStrings());
            services.AddScoped<SingleTranslationResolver<ISearchViewStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleSearchViewStrings());
            services.AddScoped<SingleTranslationResolver<IMyDataStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleOfflineStrings());
            services.AddScoped<SingleTranslationResolver<ISyncWorkContextualMenuStrings>>(provider => provider.GetService<IViewInjector>().CreateSyncWorkContextualMenuStrings());
            services.AddScoped<SingleTranslationResolver<ISettingsStrings>>(provider => provider.GetService<IViewInjector>().CreateSettingsViewStrings());
            services.AddScoped<SingleTranslationResolver<ISignatureStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleSignatureStrings());
            services.AddScoped<SingleTranslationResolver<IKeyboardShortcutsViewStrings>>(provider => provider.GetService<IViewInjector>().CreateSingleEnvironmentInfoViewStrings());
            // IThemeManager comes from the injector once per scope, so components within a scope
            // share one theme manager.
            services.AddScoped<IThemeManager>(provider => provider.GetService<IViewInjector>().CreateThemeManager());

            // View models
            services.AddTransient<HomeNavControllerViewModel>();
            services.AddTransient<MyDataViewModel>();
            services.AddTransient<LocalDataViewModel>();
            services.AddTransient<SyncWorkViewModel>();
            services.AddTransient<LoginViewModel>();
            // The next three view models are registered only under their view interfaces.
            // Requesting IHomeView yields a new HomeViewModel, while asking for HomeViewModel
            // itself is not covered by this method.
            services.AddTransient<IOrganizationView, OrganizationViewModel>();
            services.AddTransient<IHomeView, HomeViewModel>();
            services.AddTransient<ISearchView, SearchViewModel>();
            services.AddTransient<DiagnosticConnectionViewModel>();
            // ProfileViewModel and SettingsViewModel are built by the injector rather than the
            // container. A new constructor parameter added to either class therefore has to be
            // supplied inside the injector's factory, not by the container.
            services.AddTransient<ProfileViewModel>(provider => provider.GetService<IViewInjector>().CreateProfileViewModel());
            services.AddTransient<SettingsViewModel>(provider => provider.GetService<IViewInjector>().CreateSettingsViewModel());
        }
    }
}
