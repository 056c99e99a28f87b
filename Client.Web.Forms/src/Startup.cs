/*
 * Registers the Windows Forms host's services in the container before it is built. HTTP clients
 * made through the container get a primary handler that decompresses gzip, deflate and Brotli
 * responses. A singleton logged-in state starts as UserType.Empty, and platform classes are bound
 * to the shared interfaces the Blazor components depend on. The main form is taken as a parameter
 * so the authentication browser can open its window over it.
 */
using Client.Core.Authentication;
using Client.Core.Network;
using Client.Core.Network.Edge;
using Client.Core.Session;
using Client.Core.Telemetry;
using Client.Shared.Composition;
using Client.Web.Component.Shared;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Engine.Scripting2.Runtime.Lib.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Storage;
using NuGet.Versioning;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;
using Telemetry;

namespace Client.Web.Forms;

public class Startup
{
    public void ConfigureServices(IServiceCollection services, System.Windows.Forms.Form mainForm)
    {
        services.ConfigureHttpClientDefaults(config =>
        {
            config.ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate | DecompressionMethods.Brotli
            });
        });

        // The factory runs once and the container keeps that instance, so every consumer sees the
        // same login state.
        services.AddSingleton(_ => new UserLoggedInState
        {
            UserType = UserType.Empty
        });

        services.AddSingleton<WindowsLinkService>();
        services.AddScoped<IDialogViewer, FormDialogViewerWrapper>();
        services.AddSingleton<UpdateService>();
        services.AddSingleton<IDeviceConnectivityProvider, WindowsDeviceConnectivityProvider>();
        services.AddSingleton<IPlatformNetworkExceptionClassifier, DotNetNetworkExceptionClassifier>();
        services.AddScoped<IPrepareService, PrepareService>();
        // One module is built from the main form, and the two registrations below resolve this
        // same singleton. Callback resolution and opening the login browser therefore share one
        // AuthenticationWebView. Their null-forgiving lookups depend on this registration being
        // present.
        services.AddSingleton(_ => new WindowsAuthBrowserModule(mainForm));
        services.AddSingleton<IAuthenticationRedirectCallbackResolver>(provider => provider.GetService<WindowsAuthBrowserModule>()!);
        services.AddSingleton<IAuthBrowserOpener>(provider => provider.GetService<WindowsAuthBrowserModule>()!);
        services.AddSingleton<IInteractiveEncryptionService, DefaultClientInteractiveEncryptionService>();
        services.AddSingleton<IInteractiveAuthenticationContainerFactory, DefaultInteractiveAuthenticationContainerFactory>();
        services.AddSingleton<IStorageFactory<BlazorStorageResolver>, WindowsStorageResolver>();
        services.AddScoped<ICryptographyProvider, DefaultCryptographyProvider>();
        // The verifier comes from a factory method, so each scope gets the instance that Create
        // returns.
        services.AddScoped<IEdgeSignatureVerifier>(_ => EcdsaEdgeSignatureVerifier.Create());
        // Runs after the platform bindings above.
        services.Configure();
    }
}
