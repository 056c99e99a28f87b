using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// A FlowScript value, made by <see cref="ValueFactory"/>. Tables are sequences of records. Functions and
/// queryables (the modules a script reaches by name) live only while a script runs.
/// </summary>
public sealed class Value
{
    internal Value(ValueKind kind, object? data)
    {
        Kind = kind;
        Data = data;
    }

    internal ValueKind Kind { get; }
    internal object? Data { get; }

    public bool IsNull() => Kind == ValueKind.Null;
    public bool IsText([NotNullWhen(true)] out string? text) => Is(ValueKind.Text, out text);

    public bool IsNumber(out decimal number) => Is(ValueKind.Number, out number);
    public bool IsBoolean(out bool boolean) => Is(ValueKind.Boolean, out boolean);
    public bool IsDateTime(out DateTimeOffset dateTime) => Is(ValueKind.DateTime, out dateTime);
    public bool IsBinary([NotNullWhen(true)] out Binary? binary) => Is(ValueKind.Binary, out binary);
    public bool IsSequence() => Kind == ValueKind.Sequence;
    public bool IsMaterializedSequence([NotNullWhen(true)] out IReadOnlyList<Value>? items) => Is(ValueKind.Sequence, out items);

    /// <summary>
    /// Every sequence is held in memory, so this gives the same items as <see cref="IsMaterializedSequence"/>.
    /// </summary>
    public bool IsSequence([NotNullWhen(true)] out IAsyncEnumerable<Value>? items)
    {
        items = IsMaterializedSequence(out var list) ? list.ToAsyncEnumerable() : null;
        return items != null;
    }

    public bool IsRecord([NotNullWhen(true)] out IReadOnlyDictionary<string, Value>? fields) => Is(ValueKind.Record, out fields);

    public bool IsFunction([NotNullWhen(true)] out Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>>? function) =>
        Is(ValueKind.Function, out function);

    public bool IsQueryable([NotNullWhen(true)] out ModuleMap<Value>? module) => Is(ValueKind.Queryable, out module);

    /// <summary>
    /// Functions and queryables cannot be stored, so the visitor sees them as null.
    /// </summary>
    public ValueTask Accept(IValueVisitor visitor) =>
        Kind switch
        {
            ValueKind.Text => visitor.VisitText((string)Data!),
            ValueKind.Number => visitor.VisitNumber((decimal)Data!),
            ValueKind.Boolean => visitor.VisitBoolean((bool)Data!),
            ValueKind.DateTime => visitor.VisitDateTime((DateTimeOffset)Data!),
            ValueKind.Binary => visitor.VisitBinary((Binary)Data!),
            ValueKind.Sequence => visitor.VisitSequence((IReadOnlyList<Value>)Data!),
            ValueKind.Record => visitor.VisitRecord((IReadOnlyDictionary<string, Value>)Data!),
            _ => visitor.VisitNull(),
        };

    /// <summary>
    /// The FlowScript that evaluates to this value; None when it holds a binary, a function or a queryable.
    /// </summary>
    public ValueTask<Maybe<string>> ToPrintedExpression() => new(Print() is { } script ? Maybe.Some(script) : Maybe.None);

    /// <summary>
    /// Fills in what the type declares and the value lacks, such as record members with defaults.
    /// </summary>
    public ValueTask<Value> Normalize(Tau type) => new(type.Normalize(this));

    /// <summary>
    /// A record gives its members as variables; any other kind gives the empty environment and a reason.
    /// </summary>
    public IEnvironment<Value> ToEnvironment(ref Maybe<string> reason)
    {
        if (IsRecord(out var fields))
            return new DictionaryEnvironment<Value>(fields);
        reason = Maybe.Some($"A {Kind} value is not a record");
        return EmptyEnvironment<Value>.Instance;
    }

    public IEnvironment<Value> ToEnvironment()
    {
        Maybe<string> reason = Maybe.None;
        return ToEnvironment(ref reason);
    }

    internal bool Same(Value other) =>
        Kind == other.Kind && (Data, other.Data) switch
        {
            (IReadOnlyList<Value> a, IReadOnlyList<Value> b) => a.Count == b.Count && a.Zip(b).All(p => p.First.Same(p.Second)),
            (IReadOnlyDictionary<string, Value> a, IReadOnlyDictionary<string, Value> b) =>
                a.Count == b.Count && a.All(f => b.TryGetValue(f.Key, out var o) && f.Value.Same(o)),
            var (a, b) => Equals(a, b),
        };

    private string? Print() =>
        Data switch
        {
            null => "null",
            string text => Printing.Quote(text),
            decimal number => number.ToString(CultureInfo.InvariantCulture),
            bool boolean => boolean ? "true" : "false",
            DateTimeOffset dateTime => "@" + Printing.Quote(dateTime.ToString("o", CultureInfo.InvariantCulture)),
            IReadOnlyList<Value> items => Join("[", items.Select(i => i.Print()), "]"),
            IReadOnlyDictionary<string, Value> fields =>
                Join("{", fields.Select(f => f.Value.Print() is { } v ? Printing.Key(f.Key) + ": " + v : null), "}"),
            _ => null,
        };

    private static string? Join(string open, IEnumerable<string?> parts, string close)
    {
        var list = parts.ToList();
        return list.Contains(null) ? null : open + string.Join(", ", list) + close;
    }

    private bool Is<T>(ValueKind kind, [MaybeNullWhen(false)] out T data)
    {
        data = Kind == kind ? (T)Data! : default;
        return Kind == kind;
    }
}
