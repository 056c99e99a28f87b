using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

/// <summary>
/// A FlowScript type. <c>any</c> is the type the checker cannot know (a lambda's state, an open record's
/// other members); it goes wherever another type is expected.
/// </summary>
public abstract record Tau
{
    internal static readonly Tau Null = new PrimitiveTau("null");
    internal static readonly Tau Text = new PrimitiveTau("text");
    internal static readonly Tau Number = new PrimitiveTau("number");
    internal static readonly Tau Boolean = new PrimitiveTau("boolean");
    internal static readonly Tau DateTime = new PrimitiveTau("datetime");
    internal static readonly Tau Binary = new PrimitiveTau("binary");
    internal static readonly Tau Any = new PrimitiveTau("any");

    public static Tau EmptyOpenRecord { get; } = new RecordTau(new Dictionary<string, Tau>(), new HashSet<string>(), new Dictionary<string, Value>(), true);

    public abstract string Name { get; }

    public bool IsRecord([NotNullWhen(true)] out IComplexContents? record)
    {
        record = this as RecordTau;
        return record != null;
    }

    public bool IsNullable([NotNullWhen(true)] out Tau? inner)
    {
        inner = (this as NullableTau)?.Inner;
        return inner != null;
    }

    public bool IsNullable() => IsNullable(out _);

    public bool IsTextOrUnknownPrimitive() => this == Text || this == Any;
    public bool IsBooleanOrUnknownPrimitive() => this == Boolean || this == Any;
    public bool IsDateOrUnknownPrimitive() => this == DateTime || this == Any;
    public bool IsNumberOrUnknownPrimitive() => this == Number || this == Any;

    /// <summary>
    /// The value a fresh variable of this type holds; None for types without one (date-time, binary,
    /// function, any).
    /// </summary>
    public virtual Maybe<Value> ToDefault() => Maybe.None;

    internal virtual bool Accepts(Tau other) => other == this || this == Any || other == Any;

    internal virtual Value Normalize(Value value) => value;

    internal void Expect(Tau actual)
    {
        if (!Accepts(actual))
            throw new TypeCheckException($"Expected {Name}, found {actual.Name}");
    }
}
