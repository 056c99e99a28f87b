// Stands in for Syncfusion.Blazor's SfBaseComponent: a component that calls its script renderer through
// IJSRuntime and is told when it goes away.
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor;

public abstract class SfBaseComponent : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    protected bool IsRendered { get; private set; }

    protected override void OnAfterRender(bool firstRender)
    {
        IsRendered = true;
    }

    protected async Task InvokeMethod(string methodName, params object[] methodParams)
    {
        await JSRuntime.InvokeVoidAsync(methodName, methodParams);
    }

    protected async Task<T> InvokeMethod<T>(string methodName, bool isObjectReturnType, params object[] methodParams)
    {
        return await JSRuntime.InvokeAsync<T>(methodName, methodParams);
    }

    internal virtual void ComponentDispose()
    {
    }

    public void Dispose()
    {
        ComponentDispose();
    }
}
