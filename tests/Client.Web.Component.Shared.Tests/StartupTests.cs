/*
 * Builds a host service collection, runs the app's Services.Configure on it, then repeats the
 * preparation that sets the view injector. It then checks that every non-generic service type
 * Configure added resolves to non-null instances. FolderStorage, Online and Callback supply the
 * platform parts the host would give. FolderStorage writes a session with tokens and a chosen
 * environment into a temporary folder.
 */
using Bunit;
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Network;
using Client.Core.Network.Edge;
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;
using Client.Core.Telemetry;
using Client.Shared.Composition;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Tests;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Storage;
using Engine.Scripting2.Runtime.Lib.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Telemetry;

namespace Client.Web.Component.Shared.Tests;

public class StartupTests : ComponentTest
{
    /// <summary>
    /// The host's storage over a folder, as 003's storage resolver keeps it (without its Windows-only encryption),
    /// holding the session of a user who chose an environment.
    /// </summary>
    private sealed class FolderStorage(string folder) : IStorageFactory<BlazorStorageResolver>
    {
        /// <summary>
        /// Each call writes a fresh session with new organization and environment ids before the
        /// resolver is returned over the same storage.
        /// </summary>
        public async ValueTask<BlazorStorageResolver> Create()
        {
            var storage = IOFilePersistentStorage.Create(folder);
            var session = new FileSessionStorage(Path.Combine(folder, "session.json"));
            await session.Write(new SessionState(
                new TokenState(Installation.Live, new AccessToken("access"), new RefreshToken("refresh"), new IdentityToken("identity"), DateTimeOffset.MaxValue),
                new CustomerEnvironment(new OrganizationId(Guid.NewGuid()), "Northwind", new EnvironmentId(Guid.NewGuid()), "Production", "Production"), null));
            // Settings live in the "preferences" subsector of the folder storage.
            return new BlazorStorageResolver(storage, session, await SettingStore.Create(storage.Subsector("preferences")));
        }
    }

    private sealed class Online : IDeviceConnectivityProvider
    {
        /// <summary>
        /// Reports internet access with no details. Changed ignores subscribers, so connectivity
        /// never changes during the test.
        /// </summary>
        public DeviceConnectivity GetCurrent() => new(NetworkReachability.InternetAccess, []);
        public event EventHandler<DeviceConnectivity>? Changed { add { } remove { } }
    }

    private sealed class Callback : IAuthenticationRedirectCallbackResolver
    {
        public string GetOpenIdCallback() => "nccloud://openid";
    }

    [Fact]
    public async Task EveryServiceConfigureRegistersResolvesInAChosenEnvironmentOnceThePreparationSetTheInjector()
    {
        // 003's window and Startup, but for what only Windows has (the web view, whose navigation and script runtime
        // are bunit's here, the dialog marshalling, the browser window, the encrypted session): the parts 008 has or the tests' own.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.ConfigureHttpClientDefaults(_ => { });
        Services.AddSingleton<ITelemetryOrganizationProvider, TelemetryOrganizationProvider>();
        Services.ConfigureFlowTelemetry();
        Services.AddSingleton(_ => new UserLoggedInState { UserType = UserType.Empty });
        Services.AddScoped<IDialogViewer, DialogViewer>();
        Services.AddSingleton<IDeviceConnectivityProvider, Online>();
        Services.AddSingleton<IPlatformNetworkExceptionClassifier, DotNetNetworkExceptionClassifier>();
        Services.AddSingleton<IAuthenticationRedirectCallbackResolver, Callback>();
        Services.AddSingleton<IAuthBrowserOpener>(new FormBrowserOpener());
        Services.AddSingleton<IInteractiveEncryptionService, DefaultClientInteractiveEncryptionService>();
        Services.AddSingleton<IInteractiveAuthenticationContainerFactory, DefaultInteractiveAuthenticationContainerFactory>();
        // A new temporary subfolder per run keeps sessions from earlier runs out of the test.
        Services.AddSingleton<IStorageFactory<BlazorStorageResolver>>(new FolderStorage(Directory.CreateTempSubdirectory("startup-tests").FullName));
        Services.AddScoped<ICryptographyProvider, DefaultCryptographyProvider>();
        Services.AddScoped<IEdgeSignatureVerifier>(_ => EcdsaEdgeSignatureVerifier.Create());
        // Marks where Configure's own registrations begin, so only those are checked.
        var hostServices = Services.Count;
        Services.Configure();
        // Open generic types are skipped because they cannot be resolved without type arguments.
        // Distinct checks each type once, however often it is registered.
        var registered = Services.Skip(hostServices).Select(service => service.ServiceType).Where(type => !type.IsGenericTypeDefinition).Distinct().ToList();

        // What 003's PrepareService does before the first page shows.
        await using var scope = Services.GetRequiredService<IServiceScopeFactory>().CreateAsyncScope();
        var provider = scope.ServiceProvider;
        var composition = await CompositionServiceFactory.Create(provider.GetRequiredService<IStorageFactory<BlazorStorageResolver>>(),
            provider.GetRequiredService<IInjectorResolver>(), Installation.Live, ClientType.Web);
        ((ViewInjectorManager)provider.GetRequiredService<IViewInjector>()).Set(
            new ViewInjector(composition, provider.GetRequiredService<INavigationManager>(), provider.GetRequiredService<IDialogService>()));

        // GetServices returns every registration of a type, and each one must be non-null.
        Assert.All(registered, type => Assert.All(provider.GetServices(type), Assert.NotNull));
    }
}
