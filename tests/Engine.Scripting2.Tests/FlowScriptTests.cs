/*
 * Tests the FlowScript expression language end to end: parsing expressions and types, type
 * checking against type environments and module symbols, evaluating against value environments and
 * modules, and printing values back as FlowScript. Evaluate runs with an empty environment, no
 * modules and default options unless given others. Print turns a value into its printed
 * expression, or "none" when the value has no printed form. The nested classes supply a read-only
 * storage with no members, a list-backed trace logger and an in-memory local storage for the
 * built-in modules.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using Engine.Scripting2.Runtime.Lib.Logging;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Tests;

public class FlowScriptTests
{
    private static readonly ValueFactory F = ValueFactory.Instance;

    private static FlowExpression Parse(string script) => ExpressionParser.Instance.ParseExpression(script);

    /// <summary>
    /// Parsing a type and checking it with no environment yields the Tau used to fill type
    /// environments.
    /// </summary>
    private static Tau ParseType(string type) => TypeChecker.Check(ExpressionParser.Instance.ParseType(type), null).Type;

    private static ValueTask<Value> Evaluate(string script, IEnumerable<ModuleMap<Value>>? modules = null, RuntimeOptions? options = null) =>
        Parse(script).Evaluate(EmptyEnvironment<Value>.Instance, modules ?? [], options ?? new RuntimeOptions());

    private static async Task<string> Print(Value value) => (await value.ToPrintedExpression()).Otherwise("none");

    [Fact]
    public async Task ParsesChecksAndEvaluatesThroughTheEnvironments()
    {
        // Built as NavAppExpression.ItemTransform does: the lambda takes the item as its state.
        var expression = Parse("({ {title: state.name + '!', count: state['count'] * 2} })(backpack).title + ' ' + environmentName");
        // The checker learns the free names only from this environment; an unknown name fails
        // checking, as "nope" does below.
        var types = new DictionaryEnvironment<Tau>(new Dictionary<string, Tau>
        {
            ["backpack"] = ParseType("{name: text, count: number}"),
            ["environmentName"] = ParseType("text"),
        });
        var values = new MutableDictionaryEnvironment<Value>();
        values.Write("backpack", F.Record(new Dictionary<string, Value> { ["name"] = F.Text("Bag"), ["count"] = F.Number(2) }));
        values.Write("environmentName", F.Text("Test"));

        // Checking and evaluation use separate environments holding the same names: types for one,
        // values for the other.
        Assert.Equal("text", TypeChecker.Check(expression, types).Type.Name);
        Assert.Equal("'Bag! Test'", await Print(await expression.Evaluate(values, [], new RuntimeOptions())));
    }

    /// <summary>
    /// Each source must fail while parsing, including a record with a repeated field; the flag
    /// makes only the last source parse as a type.
    /// </summary>
    [Theory]
    [InlineData("1 +", false)]
    [InlineData("'open", false)]
    [InlineData("a # b", false)]
    [InlineData("a b", false)]
    [InlineData("{a: 1, a: 2}", false)]
    [InlineData("@'soon'", false)]
    [InlineData("{a: texts}", true)]
    public void RejectsWhatIsNoFlowScript(string source, bool isType) =>
        Assert.Throws<ParseException>(() => isType ? ExpressionParser.Instance.ParseType(source) : Parse(source));

    /// <summary>
    /// Each script parses but must fail checking, such as adding a number to text, calling a
    /// number, calling a one-parameter lambda with two arguments, mixing kinds in a list or
    /// negating text.
    /// </summary>
    [Theory]
    [InlineData("1 + 'a'")]
    [InlineData("true + true")]
    [InlineData("nope")]
    [InlineData("{a: 1}.b")]
    [InlineData("1.a")]
    [InlineData("(1)(2)")]
    [InlineData("{state}(1, 2)")]
    [InlineData("[1, 'a']")]
    [InlineData("-'a'")]
    public void RejectsWhatDoesNotFit(string script) =>
        Assert.Throws<TypeCheckException>(() => TypeChecker.Check(Parse(script), null));

    /// <summary>
    /// Without checking, such mistakes surface only while evaluating: an unknown name, index 5 in a
    /// one-element list, comparing a number with text, calling a number.
    /// </summary>
    [Theory]
    [InlineData("nope")]
    [InlineData("[1][5]")]
    [InlineData("1 < 'a'")]
    [InlineData("(1)(2)")]
    public async Task FailsAtRunTimeWithoutTypeChecking(string script) =>
        await Assert.ThrowsAsync<InvalidOperationException>(async () => await Evaluate(script));

    [Fact]
    public async Task PrintsEveryStorableKindAsFlowScriptThatEvaluatesBack()
    {
        var value = F.Record(new Dictionary<string, Value>
        {
            ["text"] = F.Text("it's \\ here"),
            ["number"] = F.Number(-1.5m),
            ["flag"] = F.Boolean(true),
            ["at"] = F.DateTime(new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.FromHours(1))),
            ["items"] = F.Sequence([F.Null(), F.Number(2)]),
            ["with space"] = F.Record(new Dictionary<string, Value>()),
        });
        var script = await Print(value);

        // The quote and backslash are escaped, the date prints as @'...' with its offset, and a
        // field name containing a space is quoted.
        Assert.Equal("{text: 'it\\'s \\\\ here', number: -1.5, flag: true, at: @'2024-03-01T10:00:00.0000000+01:00', items: [null, 2], 'with space': {}}", script);
        // Evaluating the printed script and printing it again gives the same text.
        Assert.Equal(script, await Print(await Evaluate(script)));
        // A binary value has no printed form, so a sequence holding it prints as none, as does a
        // lambda.
        Assert.Equal("none", await Print(F.Sequence([F.Binary(new NoStorage(), new StorageEntryId("id"), 0)])));
        Assert.Equal("none", await Print(await Evaluate("{state}")));
    }

    /// <summary>
    /// Each script must evaluate to true: 1 equals 1.0 inside records, 00:00Z is earlier than
    /// 02:00+01:00 (01:00Z), &amp;&amp; stops before the unknown name, a missing field reads as
    /// null, and 7 - 2 * 3 / 2 is 4, which is not above 4.
    /// </summary>
    [Theory]
    [InlineData("{a: [1, 'x']} == {a: [1.0, 'x']}")]
    [InlineData("{a: 1} != {a: 1, b: 2}")]
    [InlineData("@'2024-01-01T00:00:00Z' < @'2024-01-01T02:00:00+01:00'")]
    [InlineData("'b' >= 'a' && 2 <= 2")]
    [InlineData("false && nope || [1, 2][1] == 2")]
    [InlineData("{a: 1}.b == null && {a: 1}['a'] == 1")]
    [InlineData("!(7 - 2 * 3 / 2 > 4)")]
    public async Task ComparesAndComputesEachKind(string script) =>
        Assert.Equal("true", await Print(await Evaluate(script)));

    [Fact]
    public async Task NormalizesTheDefaultStartParametersToTheirType()
    {
        // As FlowScriptHelper builds a start script from a workflow's parameter type.
        var type = ParseType("{name: text, count?: number, ratio: number = 0.5, at: datetime, tags: [text], note: text?, ...}");
        // ToDefault of the empty open record gives an empty record to normalize against the type.
        Assert.True(Tau.EmptyOpenRecord.ToDefault().TryGetValue(out var empty));

        // Missing fields get a default: '' for text, the declared 0.5, [] for a list and null for
        // text?, while the optional count and the datetime field are left out.
        Assert.Equal("{name: '', ratio: 0.5, tags: [], note: null}", await Print(await empty.Normalize(type)));
    }

    [Fact]
    public async Task CallsTheBuiltInModules()
    {
        var logged = new List<Value>();
        // Each module function answers with its own name as text, so the output shows which
        // functions ran.
        var modules = new BuiltInScriptModules(new MemoryStorage(), name => (_, _) => new ValueTask<Value>(F.Text(name)));
        var expression = Parse("Network.getStatus() + ' ' + User.getName()");

        // The module symbols give the checker each function's type, so a wrong argument count or
        // unknown function fails checking; unchecked, the unknown function fails at run time.
        Assert.Equal("text", TypeChecker.Check(expression, null, modules.Symbols).Type.Name);
        Assert.Equal("'Network.getStatus User.getName'", await Print(await expression.Evaluate(EmptyEnvironment<Value>.Instance, modules.Values, new RuntimeOptions())));
        Assert.Throws<TypeCheckException>(() => TypeChecker.Check(Parse("Network.getStatus(1)"), null, modules.Symbols));
        Assert.Throws<TypeCheckException>(() => TypeChecker.Check(Parse("Network.nope()"), null, modules.Symbols));
        await Assert.ThrowsAsync<InvalidOperationException>(async () => await Evaluate("Network.nope()", modules.Values));

        // Trace.log passes the value to the logger only when it reports logging enabled, so the
        // second call adds nothing and one entry remains.
        await Evaluate("Trace.log({a: 1})", modules.Values, new RuntimeOptions(new ListLogger(logged, true)));
        await Evaluate("Trace.log(2)", modules.Values, new RuntimeOptions(new ListLogger(logged, false)));
        Assert.Equal(["{a: 1}"], await Task.WhenAll(logged.Select(Print)));
    }

    [Fact]
    public async Task KeepsLocalStorageEntries()
    {
        // Any module function served through the factory throws, so these scripts rely on the
        // local storage functions.
        var modules = new BuiltInScriptModules(new MemoryStorage(), _ => (_, _) => throw new InvalidOperationException()).Values;
        async Task<string> Run(string script) => await Print(await Evaluate(script, modules));

        Assert.Equal("true", await Run("LocalStorage.set('p', 'k', 'v') && LocalStorage.exists('p', 'k')"));
        // Getting a missing key yields null, and listKeys gives the keys of the partition.
        Assert.Equal("['v', null, ['k']]", await Run("[LocalStorage.get('p', 'k'), LocalStorage.get('p', 'other'), LocalStorage.listKeys('p')]"));
        // deleteAll returns true here because partition 'p' exists, which the get before it also
        // ensures.
        Assert.Equal("[true, null, true]", await Run("[LocalStorage.delete('p', 'k'), LocalStorage.get('p', 'k'), LocalStorage.deleteAll('p')]"));
    }

    private sealed class NoStorage : IReadonlyStorage;

    private sealed class ListLogger(List<Value> logged, bool enabled) : ITraceLogger
    {
        public bool LoggingTraceModuleEnabled => enabled;

        public ValueTask Log(Value message)
        {
            logged.Add(message);
            return ValueTask.CompletedTask;
        }
    }

    private sealed class MemoryStorage : ILocalStorage
    {
        /// <summary>
        /// Partitions are created on first access by Partition, even by reads.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Entry>> _partitions = [];

        /// <summary>
        /// The assignment expression yields the new empty dictionary, so a missing partition is
        /// both created and returned.
        /// </summary>
        private Dictionary<string, Entry> Partition(string partition) =>
            _partitions.TryGetValue(partition, out var entries) ? entries : _partitions[partition] = [];

        public ValueTask<Entry?> Get(string partition, string key) => new(Partition(partition).GetValueOrDefault(key));

        public ValueTask<bool> Set(string partition, string key, string value)
        {
            // Every set stores version "1" and reports success.
            Partition(partition)[key] = new Entry { Version = "1", Value = value };
            return new(true);
        }

        public ValueTask<bool> Exists(string partition, string key) => new(Partition(partition).ContainsKey(key));
        public ValueTask<bool> Delete(string partition, string key) => new(Partition(partition).Remove(key));
        public ValueTask<bool> DeleteAll(string partition) => new(_partitions.Remove(partition));
        public ValueTask<string[]> ListKeys(string partition) => new([.. Partition(partition).Keys]);
    }
}
