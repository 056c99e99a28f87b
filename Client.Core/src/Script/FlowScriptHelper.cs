/*
 * Builds the printed default start-parameter expression for an optional workflow. GetTargetType
 * picks the parameter record type of the workflow's first UserEntryPoint. It falls back to an
 * empty open record when there is no workflow or no such entry point. GetScript takes that type's
 * default value, normalises it, prints it and falls back to "{}" at each step that yields nothing.
 */
using Client.Glossary;
using Client.Core.Session;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core.Script;

public static class FlowScriptHelper
{
    public const string EmptyScript = "{}";

    public static Tau GetTargetType(IMaybe<Workflow> workflow)
    {
        if (!workflow.TryGetValue(out var wf))
            return Tau.EmptyOpenRecord;

        // Entry points of other kinds are skipped, and only the first user entry point counts.
        var ep = wf.EntryPoints.OfType<UserEntryPoint>().FirstOrDefault();
        return ep?.GetParameterRecordType() ?? Tau.EmptyOpenRecord;
    }

    public static async ValueTask<string> GetScript(IMaybe<Workflow> workflow)
    {
        if (!(await GetStartParametersForWorkflow(workflow))
            .TryGetValue(out var val))
            return EmptyScript;

        var script = await val.ToPrintedExpression();
        // Printing can yield nothing even when a default value exists, so the empty record script
        // covers that case too.
        return script.Otherwise(EmptyScript);
    }

    private static async ValueTask<IMaybe<Value>> GetStartParametersForWorkflow(IMaybe<Workflow> workflow)
    {
        // Starts from the default of the workflow's parameter type and normalises it to that
        // type, so the script reflects that type's defaults.
        var stype = GetTargetType(workflow);
        var d = stype.ToDefault();
        return d.TryGetValue(out var value)
            ? Actually.Yes(await value.Normalize(stype))
            : Actually.No<Value>();
    }
}
