using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Framework.Util;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Client.Presenter.Impl.Script;

/// <summary>
/// Checks FlowScript with Engine.Scripting2 against the variables and modules a script sees and, for a start
/// script, against the type it must have. The parser and checker name no place, so an error covers the whole
/// script. Hints are the names that begin with the word before the cursor: the variables, the modules and the
/// members of the expected record, or after <c>name.</c> the members of that module or record variable.
/// </summary>
public sealed class ScriptTypeChecker(IEnvironment<Tau> variables, IReadOnlyList<ModuleMap<Symbol>> modules, IMaybe<Tau> expected)
    : IScriptTypeChecker
{
    private static readonly Tau Any = TypeOf("any");

    /// <summary>
    /// Checks against the types of these values (records open, as values do not tell their declared type) and
    /// against modules whose members are of any type.
    /// </summary>
    public static ScriptTypeChecker Of(IEnumerable<KeyValuePair<string, Value>> values, IEnumerable<ModuleMap<Value>> modules)
    {
        var types = TypeOf("{" + string.Join(", ", values.Select(v => Quote(v.Key) + ": " + TypeText(v.Value)).Append("...")) + "}");
        var members = types.IsRecord(out var record) ? record.Members : new Dictionary<string, Tau>();
        return new ScriptTypeChecker(new DictionaryEnvironment<Tau>(members),
            [.. modules.Select(m => new ModuleMap<Symbol>(m.Name, m.Members.ToDictionary(member => member.Key, _ => new Symbol(Any))))], Actually.No<Tau>());
    }

    public bool IsValid(string script) => !Check(script).Any();

    public IEnumerable<ScriptErrorMessage> Check(string source)
    {
        try
        {
            var expression = ExpressionParser.Instance.ParseExpression(source);
            if (expected.TryGetValue(out var type))
                TypeChecker.CheckAgainst(expression, type, variables, modules);
            else
                TypeChecker.Check(expression, variables, modules);
            return [];
        }
        catch (Exception exception) when (exception is ParseException or TypeCheckException)
        {
            return [new ScriptErrorMessage(0, source.Length, exception.Message)];
        }
    }

    public IEnumerable<ScriptSuggestion> GetHints(string source, int offset)
    {
        var start = WordStart(source, offset);
        var prefix = source[start..offset];
        var names = start > 0 && source[start - 1] == '.'
            ? MembersOf(source[WordStart(source, start - 1)..(start - 1)])
            : variables.Select(v => v.Key).Concat(modules.Select(m => m.Name))
                .Concat(expected.Match(type => type.IsRecord(out var record) ? record.Members.Keys : [], () => []));
        return names.Where(name => name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Distinct().Order()
            .Select(name => new ScriptSuggestion(name, name));
    }

    private IEnumerable<string> MembersOf(string owner) =>
        modules.FirstOrDefault(m => m.Name == owner) is { } module ? module.Members.Keys
        : variables.TryRead(owner, out var type) && type.IsRecord(out var record) ? record.Members.Keys
        : [];

    private static int WordStart(string source, int offset)
    {
        while (offset > 0 && (char.IsLetterOrDigit(source[offset - 1]) || source[offset - 1] == '_'))
            offset--;
        return offset;
    }

    private static Tau TypeOf(string typeSource) => TypeChecker.Check(ExpressionParser.Instance.ParseType(typeSource), null).Type;

    private static string TypeText(Value value) =>
        value.IsText(out _) ? "text"
        : value.IsNumber(out _) ? "number"
        : value.IsBoolean(out _) ? "boolean"
        : value.IsDateTime(out _) ? "datetime"
        : value.IsBinary(out _) ? "binary"
        : value.IsMaterializedSequence(out var items) ? "[" + (items.Count > 0 ? TypeText(items[0]) : "any") + "]"
        : value.IsRecord(out var fields) ? "{" + string.Join(", ", fields.Select(f => Quote(f.Key) + ": " + TypeText(f.Value)).Append("...")) + "}"
        : "any";

    private static string Quote(string name) => "'" + name.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
}
