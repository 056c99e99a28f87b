using Client.Core.Tests;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// The device position the executions' GPS reports.
    /// </summary>
    public IGpsService Gps { get; } = Fake.Of<IGpsService>(("GetGpsLocation", Task.FromResult(new GpsLocation(53.55, 9.99, null, 12.4).ToSome())));

    public OpenedLinks Links { get; } = new();
}

/// <summary>
/// The links the executions' controls asked to open.
/// </summary>
public sealed class OpenedLinks : ILinkHandlingService
{
    public List<(string Uri, LinkType Type)> Opened { get; } = [];

    public void HandleLink(string uri, LinkType type)
    {
        lock (Opened) Opened.Add((uri, type));
    }
}
