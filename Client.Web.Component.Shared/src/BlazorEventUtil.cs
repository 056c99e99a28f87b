using Microsoft.AspNetCore.Components;

namespace Client.Web.Component.Shared;

/// <summary>
/// Wraps an event handler so that handling the event does not re-render the component: the
/// event callback's receiver becomes a wrapper that only runs the handler, instead of the
/// component (whose event handling ends with StateHasChanged).
/// </summary>
public static class BlazorEventUtil
{
    public static Action AsNonRenderingEventHandler(Action callback)
        => new SyncReceiver(callback).Invoke;

    public static Func<TValue, Task> AsNonRenderingEventHandler<TValue>(Func<TValue, Task> callback)
        => new AsyncReceiver<TValue>(callback).Invoke;

    private record SyncReceiver(Action Callback) : ReceiverBase
    {
        public void Invoke() => Callback();
    }

    private record AsyncReceiver<TValue>(Func<TValue, Task> Callback) : ReceiverBase
    {
        public Task Invoke(TValue value) => Callback(value);
    }

    private record ReceiverBase : IHandleEvent
    {
        public Task HandleEventAsync(EventCallbackWorkItem item, object? arg) => item.InvokeAsync(arg);
    }
}
