/*
 * Fills an OpenTelemetry resource builder with the client's service name, a version read from the
 * assembly holding ViewInjector, and fixed attributes for a Windows Forms client, plus the running
 * OS version.
 */
using System;
using System.Collections.Generic;
using Client.Web.Component.Shared.Composition;
using OpenTelemetry.Resources;

namespace Client.Web.Forms;

/// <summary>
/// The resource the window's telemetry describes the client with.
/// </summary>
public static class FormsTelemetryResource
{
    public static void Describe(ResourceBuilder res)
    {
        res
            .AddService("flow_client",
                serviceVersion: typeof(ViewInjector).Assembly.GetName().Version?.ToString() ??
                                "0.0.0")
            .AddAttributes(new Dictionary<string, object>
            {
                ["flow.client.type"] = "forms",
                ["os.type"] = "windows",
                ["os.name"] = "Windows",
                ["os.version"] = Environment.OSVersion.VersionString
            });
    }
}
