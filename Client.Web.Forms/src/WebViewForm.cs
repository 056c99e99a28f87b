/*
 * Hosts the Blazor UI in a maximized Windows Forms window backed by WebView2. The constructor lays
 * out the control, then builds a service container from the Blazor WebView, telemetry and Startup
 * registrations and hands it to the control. It registers App as the root component and routes any
 * start arguments; later arguments from OnNewArguments take the same route. HandleArguments sends
 * text that parses as a link to WindowsLinkService and sends anything else to the diagnostic
 * connection handler, which DiagnosticContainer also holds. Closing the window ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Client.Core.Telemetry;
using Client.Shared.Composition;
using Client.Web.Component.Shared.Composition;
using Client.Web.Forms.Designer;
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Framework.Util;
using Telemetry;

namespace Client.Web.Forms
{
    public class WebViewForm : Form
    {
        private readonly string _startArguments;
        private DiagnosticConnectionHandler? _pipeHandler;
        private IContainer? components = null;

        public WebViewForm(string startArguments)
        {
            _startArguments = startArguments;

            InitializeComponent();
            SetupServices();

            // Exits the whole process with code 0, not just the message loop.
            FormClosed += (_, _) => { Environment.Exit(0); };
        }

        private void HandleArguments(string? address)
        {
            // Text that is not a registry link is treated as a diagnostic connection address. The
            // handler is non-null because SetupServices creates it inside the constructor before
            // any call here.
            if (new RegistryLinkParser(new LinkFactory()).Parse(address).TryGetValue(out var link))
            {
                this.blazorWebView1.Services.GetService<WindowsLinkService>()?.SetLink(link.ToSome());
            }
            else
            {
                _pipeHandler!.Connect(address);
            }
        }

        public void OnNewArguments(string? arguments)
        {
            // Invoke runs Activate on the form's UI thread and waits for it, so a caller on
            // another thread can bring the window forward. HandleArguments then runs on the
            // caller's thread.
            this.Invoke(this.Activate);
            this.HandleArguments(arguments);
        }

        private void SetupServices()
        {
            // The handler is created before the container so the same instance can go to
            // DiagnosticContainer and to HandleArguments.
            _pipeHandler = new DiagnosticConnectionHandler();

            try
            {
                var collection = new ServiceCollection();
                collection.AddWindowsFormsBlazorWebView();
                var startup = new Startup();
                collection.AddSingleton<ITelemetryOrganizationProvider, TelemetryOrganizationProvider>();
                collection.ConfigureFlowTelemetry(FormsTelemetryResource.Describe);
                // Passing this form lets WindowsAuthBrowserModule open its login window over it.
                startup.ConfigureServices(collection, this);
                var serviceProvider = collection.BuildServiceProvider();
                // DiagnosticContainer has to be registered, because the result is dereferenced
                // without a null check.
                serviceProvider.GetService<DiagnosticContainer>()!.ConnectionHandler = new Maybe<IDiagnosticConnectionHandler>(_pipeHandler);
                // The provider is assigned before the start arguments are handled, so
                // HandleArguments resolves WindowsLinkService from it. At that point no change
                // handler is likely set, so the link is only stored for GetLink.
                blazorWebView1.Services = serviceProvider;

                // this could be empty when it launched directly from the start menu
                if (!string.IsNullOrEmpty(_startArguments))
                {
                    HandleArguments(_startArguments);
                }

                blazorWebView1.HostPage = $@"wwwroot\index.html";
                blazorWebView1.RootComponents.Add<App>("#app");

                // This runs once WebView2 has finished initialising.
                blazorWebView1.WebView.CoreWebView2InitializationCompleted += async (_, e) =>
                {
                    if (e.IsSuccess)
                    {
                        blazorWebView1.WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false; // otherwise F5 reloads the page
                    }

                    blazorWebView1.WebView.CoreWebView2.PermissionRequested += (sender, args) =>
                    {
                        if (args.PermissionKind == CoreWebView2PermissionKind.Camera ||
                            args.PermissionKind == CoreWebView2PermissionKind.Geolocation)
                        {
                            // Camera and geolocation are granted without a prompt; other
                            // permission kinds keep their default state.
                            args.State = CoreWebView2PermissionState.Allow;
                        }
                    };
                };
            }
            catch (Exception e)
            {
                // A setup failure is only written to the console, and the form stays open with
                // whatever was configured before it.
                Console.WriteLine(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(WebViewForm));
            blazorWebView1 = new Microsoft.AspNetCore.Components.WebView.WindowsForms.BlazorWebView();
            SuspendLayout();
            // 
            // blazorWebView1
            // 
            blazorWebView1.Dock = System.Windows.Forms.DockStyle.Fill;
            blazorWebView1.Location = new System.Drawing.Point(0, 0);
            blazorWebView1.Name = "blazorWebView1";
            blazorWebView1.Size = new System.Drawing.Size(800, 450);
            blazorWebView1.TabIndex = 0;
            blazorWebView1.Text = "blazorWebView1";
            // 
            // WebViewForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(blazorWebView1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("elberix-icon-app")));
            MinimumSize = new System.Drawing.Size(600, 450);
            Name = "WebViewForm";
            Text = "Flow Connect - Windows Client";
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
        }

        /// <summary>
        /// Assigned in InitializeComponent, which the constructor calls before SetupServices.
        /// </summary>
        private Microsoft.AspNetCore.Components.WebView.WindowsForms.BlazorWebView blazorWebView1;
    }
}
