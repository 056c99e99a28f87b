using Client.Core.Execution;
using Client.Core.Script;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Client.Presenter.Impl.Script;

/// <summary>
/// What the script dialog shows: the app's title, its start script (the one last edited, else the defaults of its
/// start parameters) and the checker of its parameter type.
/// </summary>
public record ScriptSetup(string Title, string Script, IScriptTypeChecker TypeChecker);

public interface IScriptQuerist
{
    Task<ScriptSetup> Load();

    /// <summary>
    /// The script of the start parameters' defaults.
    /// </summary>
    Task<string> GetDefaultScript();
}

public interface IScriptMutator
{
    Task Cache(string script);

    /// <summary>
    /// Starts the app with the start variables the script gives; none when the script does not type-check or the
    /// start failed (the launcher has told of it).
    /// </summary>
    Task<IMaybe<ExecutionId>> Run(string script);
}

/// <summary>
/// Edits and runs the start script of an app at a version (a designer's diagnostic start): the workflow comes from
/// the app supplier, the script is kept in the script cache, and the launcher starts the app from its value.
/// </summary>
public class ScriptBridge(
    AppId appId,
    AppContentKey contentKey,
    ApplicationPackageId packageId,
    Dictionary<AppId, AppVersion> componentVersions,
    AppSupplier appSupplier,
    IApplicationStateReader applicationStateReader,
    ScriptCache scriptCache,
    ApplicationLauncher launcher) : IScriptQuerist, IScriptMutator
{
    private IMaybe<Workflow> _workflow = Actually.No<Workflow>();

    public async Task<ScriptSetup> Load()
    {
        var workflow = await GetWorkflow();
        var script = await scriptCache.GetScript(appId).Match(Task.FromResult, () => FlowScriptHelper.GetScript(workflow).AsTask());
        return new ScriptSetup(workflow.Match(w => w.WorkflowName, () => string.Empty), script, CreateTypeChecker(workflow));
    }

    public async Task<string> GetDefaultScript() => await FlowScriptHelper.GetScript(await GetWorkflow());

    public Task Cache(string script) => scriptCache.StoreScript(appId, script);

    public async Task<IMaybe<ExecutionId>> Run(string script)
    {
        if (!CreateTypeChecker(await GetWorkflow()).IsValid(script))
            return Actually.No<ExecutionId>();
        var value = await ExpressionParser.Instance.ParseExpression(script).Evaluate(EmptyEnvironment<Value>.Instance, [], new RuntimeOptions());
        return (await launcher.StartWithParameters(appId, contentKey, packageId, componentVersions, value.ToEnvironment()))
            .Select(started => started.ExecutionId);
    }

    private static ScriptTypeChecker CreateTypeChecker(IMaybe<Workflow> workflow) =>
        new(EmptyEnvironment<Tau>.Instance, [], FlowScriptHelper.GetTargetType(workflow).ToSome());

    /// <summary>
    /// The workflow once downloaded; none without an open environment or when the supplier has none.
    /// </summary>
    private async Task<IMaybe<Workflow>> GetWorkflow()
    {
        if (_workflow.IsNone() && applicationStateReader.GetClientContainer().IsSome())
            _workflow = await appSupplier.GetApp(appId, contentKey, packageId);
        return _workflow;
    }
}
