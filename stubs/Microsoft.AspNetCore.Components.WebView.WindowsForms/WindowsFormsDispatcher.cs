// Stands in for the Windows Forms dispatcher of Microsoft.AspNetCore.Components.WebView.WindowsForms: runs the
// renderer's work on the control's UI thread.
using System.Windows.Forms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

internal sealed class WindowsFormsDispatcher(Control control) : Dispatcher
{
    public override bool CheckAccess() => !control.InvokeRequired;

    public override Task InvokeAsync(Action workItem) => InvokeAsync(() => { workItem(); return Task.CompletedTask; });

    public override Task InvokeAsync(Func<Task> workItem) => InvokeAsync(async () => { await workItem(); return true; });

    public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => InvokeAsync(() => Task.FromResult(workItem()));

    public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
    {
        if (CheckAccess())
            return workItem();
        return control.Invoke(workItem);
    }
}
