using Bunit;

namespace Client.Web.Component.Shared.Tests;

/// <summary>
/// A bunit context that xunit disposes asynchronously, as MudBlazor's services are only asynchronously disposable.
/// </summary>
public abstract class ComponentTest : BunitContext, IAsyncLifetime
{
    public Task InitializeAsync() => Task.CompletedTask;

    Task IAsyncLifetime.DisposeAsync() => base.DisposeAsync().AsTask();
}
