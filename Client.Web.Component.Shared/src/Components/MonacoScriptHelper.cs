/*
 * Sets up the Monaco editor from MonacoScriptSetup.js and serves script checking back to it.
 * AddFlowScriptTheme and SetupTypeChecking each import the module at most once, each tracked by
 * its own flag. SetupTypeChecking hands the script a .NET reference to this object, which the
 * script uses to call Check and GetHints; both delegate to the current checker.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Components;

public class MonacoScriptHelper
{
    private readonly IJSRuntime _jSRuntime;
    private IScriptTypeChecker? _checker;
    private bool _themeInitialized;
    private bool _typeCheckingInitialized;

    private const string JSModulePath = "./_content/Client.Web.Component.Shared/MonacoScriptSetup.js";

    public MonacoScriptHelper(IJSRuntime jSRuntime)
        => _jSRuntime = jSRuntime;

    public async Task AddFlowScriptTheme()
    {
        if (_themeInitialized)
        {
            return;
        }

        var helper = await _jSRuntime.ImportModule(JSModulePath);

        if (helper.TryGetValue(out var script))
        {
            await script.InvokeVoidAsync("SetupMonaco");
        }

        // The flag is set even when no module was obtained, so the import is not attempted again.
        _themeInitialized = true;
    }

    [JSInvokable]
    public IEnumerable<ScriptErrorMessage> Check(string source)
        => _checker?.Check(source) ?? [];

    [JSInvokable]
    public IEnumerable<ScriptSuggestion> GetHints(string source, int offset)
        => _checker?.GetHints(source, offset) ?? [];

    public async Task SetupTypeChecking(IScriptTypeChecker checker, string id)
    {
        // Only update if the checker actually changed.
        // We can call this multiple times on the same instance without reloading the Js file.
        if (ReferenceEquals(_checker, checker) && checker is not null)
        {
            return;
        }

        // A new checker replaces the old one even after setup. Later Check and GetHints calls use
        // it without reinstalling anything in the script.
        _checker = checker;

        if (_typeCheckingInitialized)
        {
            return;
        }
        
        var script = await _jSRuntime.ImportModule(JSModulePath);

        if (script.TryGetValue(out var module))
        {
            await module.InvokeVoidAsync("SetupTypeChecker", DotNetObjectReference.Create(this), id);
        }

        _typeCheckingInitialized = true;
    }
}
