/*
 * Every node implements two passes over the same tree: Evaluate computes a Value against a Scope
 * of variables, modules and options, and Check computes a Tau against a TypeScope. Tau.Any acts as
 * an escape in checking: when a target checks as Any, most nodes return Any and skip their own
 * rules. Subexpressions are evaluated one after another in source order, and only && and || can
 * skip the right side. Member.Get and Member.TypeOf are shared with Index, so r['a'] behaves like
 * r.a. Lambda binds state by pushing a BoundEnvironment over the scope it was created in.
 */
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

// The nodes of a parsed expression. Each evaluates itself and checks its own type by the same rules.

internal sealed record Literal(Value Value, Tau Type) : FlowExpression
{
    /// <summary>
    /// The value was built by the parser, so it is returned as is in a completed ValueTask.
    /// </summary>
    internal override ValueTask<Value> Evaluate(Scope scope) => new(Value);

    internal override Tau Check(TypeScope scope) => Type;
}

internal sealed record Variable(string Name) : FlowExpression
{
    /// <summary>
    /// Environment variables hide modules of the same name; a module name yields a queryable value
    /// that wraps the whole module.
    /// </summary>
    internal override ValueTask<Value> Evaluate(Scope scope) =>
        new(scope.Environment.TryRead(Name, out var value) ? value
            : scope.Modules.TryGetValue(Name, out var module) ? ValueFactory.Instance.Queryable(module)
            : throw new InvalidOperationException($"Unknown variable '{Name}'"));

    /// <summary>
    /// Uses the same lookup order as Evaluate; a module checks as a closed record with no optional
    /// members and no defaults, whose members have the types of the module's symbols.
    /// </summary>
    internal override Tau Check(TypeScope scope) =>
        scope.Environment.TryRead(Name, out var type) ? type
        : scope.Modules.TryGetValue(Name, out var module)
            ? new RecordTau(module.Members.ToDictionary(m => m.Key, m => m.Value.Type), new HashSet<string>(), new Dictionary<string, Value>(), false)
        : throw new TypeCheckException($"Unknown variable '{Name}'");
}

internal sealed record Member(FlowExpression Target, string Name) : FlowExpression
{
    /// <summary>
    /// The target is evaluated first; Get then decides by the kind of value it produced.
    /// </summary>
    internal override async ValueTask<Value> Evaluate(Scope scope) => Get(await Target.Evaluate(scope), Name);

    internal override Tau Check(TypeScope scope) => TypeOf(Target.Check(scope), Name);

    /// <summary>
    /// A record without the member gives null; a module without it is an error.
    /// </summary>
    internal static Value Get(Value target, string name) =>
        target.IsRecord(out var fields) ? fields.GetValueOrDefault(name) ?? ValueFactory.Instance.Null()
        : target.IsQueryable(out var module) && module.Members.TryGetValue(name, out var member) ? member
        : throw new InvalidOperationException($"No member '{name}'");

    /// <summary>
    /// A member of Any is Any, so typing stays permissive when the target is unknown; any other
    /// non-record type, such as number, throws.
    /// </summary>
    internal static Tau TypeOf(Tau target, string name) =>
        target == Tau.Any ? Tau.Any
        : target is RecordTau record ? record.MemberType(name)
        : throw new TypeCheckException($"{target.Name} has no members");
}

/// <summary>
/// <c>record['name']</c> reads a member, <c>sequence[0]</c> an item.
/// </summary>
internal sealed record Index(FlowExpression Target, FlowExpression Key) : FlowExpression
{
    /// <summary>
    /// The target is evaluated before the key, in source order.
    /// </summary>
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        var target = await Target.Evaluate(scope);
        var key = await Key.Evaluate(scope);
        // A text key works only on a record, and a missing member gives null; a number key works
        // only on a materialized sequence. The (int) cast truncates, so 1.7 reads item 1, and a
        // position past the end throws.
        return key.IsText(out var name) && target.IsRecord(out _) ? Member.Get(target, name)
            : key.IsNumber(out var position) && target.IsMaterializedSequence(out var items)
                ? items.ElementAtOrDefault((int)position) ?? throw new InvalidOperationException($"No item at {position}")
            : throw new InvalidOperationException($"A {target.Kind} takes no {key.Kind} index");
    }

    internal override Tau Check(TypeScope scope)
    {
        // Both sides are checked before the Any shortcut, so a type error inside the key still
        // surfaces.
        var target = Target.Check(scope);
        var key = Key.Check(scope);
        if (target == Tau.Any)
            return Tau.Any;
        if (target is SequenceTau sequence)
        {
            Tau.Number.Expect(key);
            return sequence.Element;
        }
        // Any target other than a sequence needs a text key. A literal key gives that member's
        // type, so r['a'] has a's type, while r[k] on a record is Any because the member is only
        // known at run time.
        Tau.Text.Expect(key);
        return Key is Literal { Value: var literal } && literal.IsText(out var name) ? Member.TypeOf(target, name)
            : target is RecordTau ? Tau.Any
            : throw new TypeCheckException($"{target.Name} takes no index");
    }
}

internal sealed record Call(FlowExpression Target, IReadOnlyList<FlowExpression> Arguments) : FlowExpression
{
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        // The target must be a function before any argument is evaluated; the arguments are then
        // awaited in order, and the scope is passed along as the second argument.
        if (!(await Target.Evaluate(scope)).IsFunction(out var function))
            throw new InvalidOperationException("Only a function can be called");
        var arguments = new List<Value>();
        foreach (var argument in Arguments)
            arguments.Add(await argument.Evaluate(scope));
        return await function(arguments, scope);
    }

    internal override Tau Check(TypeScope scope)
    {
        // The arguments are checked even when the target is Any, so errors inside them are still
        // reported.
        var target = Target.Check(scope);
        var arguments = Arguments.Select(a => a.Check(scope)).ToList();
        if (target == Tau.Any)
            return Tau.Any;
        if (target is not FunctionTau function)
            throw new TypeCheckException($"{target.Name} is no function");
        // The arity must match exactly, then each argument is checked against its parameter's type
        // in order.
        if (function.Parameters.Count != arguments.Count)
            throw new TypeCheckException($"{function.Name} takes {function.Parameters.Count} arguments, not {arguments.Count}");
        foreach (var (parameter, argument) in function.Parameters.Zip(arguments))
            parameter.Expect(argument);
        return function.Result;
    }
}

/// <summary>
/// <c>{ body }</c>: a function of one argument, which the body reads as <c>state</c>.
/// </summary>
internal sealed record Lambda(FlowExpression Body) : FlowExpression
{
    private const string Parameter = "state";

    /// <summary>
    /// The closure captures the defining scope and ignores the caller's context, reads only
    /// arguments[0] as state, and shadows any outer state.
    /// </summary>
    internal override ValueTask<Value> Evaluate(Scope scope) =>
        new(ValueFactory.Instance.Function((arguments, _) =>
            Body.Evaluate(scope with { Environment = new BoundEnvironment<Value>(Parameter, arguments[0], scope.Environment) })));

    /// <summary>
    /// state is typed Any, so for example { state.a } checks as a function of any giving any,
    /// because a member of Any is Any.
    /// </summary>
    internal override Tau Check(TypeScope scope) =>
        new FunctionTau([Tau.Any], Body.Check(scope with { Environment = new BoundEnvironment<Tau>(Parameter, Tau.Any, scope.Environment) }));
}

internal sealed record RecordLiteral(IReadOnlyDictionary<string, FlowExpression> Fields) : FlowExpression
{
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        var fields = new Dictionary<string, Value>();
        // Fields are evaluated in the dictionary's enumeration order, and each result is stored
        // under its name.
        foreach (var (name, field) in Fields)
            fields[name] = await field.Evaluate(scope);
        return ValueFactory.Instance.Record(fields);
    }

    /// <summary>
    /// A literal record checks as closed, with every field required and no defaults.
    /// </summary>
    internal override Tau Check(TypeScope scope) =>
        new RecordTau(Fields.ToDictionary(f => f.Key, f => f.Value.Check(scope)), new HashSet<string>(), new Dictionary<string, Value>(), false);
}

/// <summary>
/// The items take the type of the first one; an empty sequence is of <c>[any]</c>.
/// </summary>
internal sealed record SequenceLiteral(IReadOnlyList<FlowExpression> Items) : FlowExpression
{
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        var items = new List<Value>();
        foreach (var item in Items)
            items.Add(await item.Evaluate(scope));
        return ValueFactory.Instance.Sequence(items);
    }

    internal override Tau Check(TypeScope scope)
    {
        var types = Items.Select(i => i.Check(scope)).ToList();
        // The first item fixes the element type, and each item, the first included, is checked
        // against it, so [1, 'a'] fails. An empty list falls back to Any.
        var element = types.FirstOrDefault() ?? Tau.Any;
        types.ForEach(element.Expect);
        return new SequenceTau(element);
    }
}

/// <summary>
/// <c>!</c> negates a boolean, <c>-</c> a number.
/// </summary>
internal sealed record Unary(string Operator, FlowExpression Operand) : FlowExpression
{
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        var operand = await Operand.Evaluate(scope);
        // Any operator other than "!" is treated as numeric negation; Operation.Number throws when
        // the operand is not a number.
        return Operator == "!" ? ValueFactory.Instance.Boolean(!Operation.Boolean(operand)) : ValueFactory.Instance.Number(-Operation.Number(operand));
    }

    internal override Tau Check(TypeScope scope)
    {
        var type = Operator == "!" ? Tau.Boolean : Tau.Number;
        type.Expect(Operand.Check(scope));
        return type;
    }
}

/// <summary>
/// <c>+</c> adds numbers or joins texts; <c>- * /</c> take numbers; <c>&lt; &gt; &lt;= &gt;=</c> compare
/// numbers, texts or date-times; <c>== !=</c> compare any values by content; <c>&amp;&amp; ||</c> take
/// booleans and skip the right side when the left decides.
/// </summary>
internal sealed record Operation(string Operator, FlowExpression Left, FlowExpression Right) : FlowExpression
{
    internal override async ValueTask<Value> Evaluate(Scope scope)
    {
        var factory = ValueFactory.Instance;
        var left = await Left.Evaluate(scope);
        if (Operator is "&&" or "||")
            return Boolean(left) == (Operator == "||") ? left : factory.Boolean(Boolean(await Right.Evaluate(scope)));
        var right = await Right.Evaluate(scope);
        // The case order matters: "+" joins two texts and otherwise adds numbers, so 'a' + 1
        // throws in Number. The remaining operators fall to the comparison arm, where the inner
        // default handles ">=".
        return Operator switch
        {
            "==" => factory.Boolean(left.Same(right)),
            "!=" => factory.Boolean(!left.Same(right)),
            "+" when left.IsText(out var a) && right.IsText(out var b) => factory.Text(a + b),
            "+" => factory.Number(Number(left) + Number(right)),
            "-" => factory.Number(Number(left) - Number(right)),
            "*" => factory.Number(Number(left) * Number(right)),
            "/" => factory.Number(Number(left) / Number(right)),
            _ => factory.Boolean(Compare(left, right) is var order && Operator switch
            {
                "<" => order < 0,
                ">" => order > 0,
                "<=" => order <= 0,
                _ => order >= 0,
            }),
        };
    }

    internal override Tau Check(TypeScope scope)
    {
        var left = Left.Check(scope);
        var right = Right.Check(scope);
        // Equality accepts operands of any types and always gives a boolean.
        if (Operator is "==" or "!=")
            return Tau.Boolean;
        // The operand type comes from the left side unless that is Any; for example, any + 1 takes
        // number.
        var type = Operator is "&&" or "||" ? Tau.Boolean : left == Tau.Any ? right : left;
        Tau[] allowed = Operator switch
        {
            "&&" or "||" => [Tau.Boolean],
            "+" => [Tau.Number, Tau.Text],
            "-" or "*" or "/" => [Tau.Number],
            _ => [Tau.Number, Tau.Text, Tau.DateTime],
        };
        // Any skips the operator table. For example, 'a' - 1 fails here because text is not in the
        // table for "-".
        if (type != Tau.Any && !allowed.Contains(type))
            throw new TypeCheckException($"'{Operator}' does not take {type.Name}");
        type.Expect(left);
        type.Expect(right);
        // Comparisons give a boolean; arithmetic and logic give the operand type, so 1 + 2 checks
        // as number.
        return Operator is "<" or ">" or "<=" or ">=" ? Tau.Boolean : type;
    }

    /// <summary>
    /// Shared with Unary: converts a value to its number and throws with the value's kind when it
    /// is not a number.
    /// </summary>
    internal static decimal Number(Value value) =>
        value.IsNumber(out var number) ? number : throw new InvalidOperationException($"Expected a number, found {value.Kind}");

    internal static bool Boolean(Value value) =>
        value.IsBoolean(out var boolean) ? boolean : throw new InvalidOperationException($"Expected a boolean, found {value.Kind}");

    /// <summary>
    /// Compares only two values of the same kind by their underlying data. Texts compare ordinally,
    /// so 'B' &lt; 'a', and mixed kinds such as a number and a text throw.
    /// </summary>
    private static int Compare(Value left, Value right) =>
        (left.Data, right.Data) switch
        {
            (decimal a, decimal b) => a.CompareTo(b),
            (string a, string b) => string.CompareOrdinal(a, b),
            (DateTimeOffset a, DateTimeOffset b) => a.CompareTo(b),
            _ => throw new InvalidOperationException($"A {left.Kind} and a {right.Kind} cannot be compared"),
        };
}

/// <summary>
/// A type parsed by <see cref="Parsing.ExpressionParser.ParseType"/>: checking it gives the type itself,
/// and it has no value.
/// </summary>
internal sealed record TypeExpression(Tau Type) : FlowExpression
{
    /// <summary>
    /// A type stands only for checking; evaluating it always throws.
    /// </summary>
    internal override ValueTask<Value> Evaluate(Scope scope) => throw new InvalidOperationException($"The type {Type.Name} has no value");

    internal override Tau Check(TypeScope scope) => Type;
}
