/*
 * A type that also admits null; its default is null, and normalizing leaves a null value as it is.
 */
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

internal sealed record NullableTau(Tau Inner) : Tau
{
    public override string Name => Inner.Name + "?";

    public override Maybe<Value> ToDefault() => Maybe.Some(ValueFactory.Instance.Null());

    /// <summary>
    /// Unwrapping other lets number? accept null, number and number?.
    /// </summary>
    internal override bool Accepts(Tau other) => other == Null || base.Accepts(other) || Inner.Accepts(other is NullableTau n ? n.Inner : other);

    internal override Value Normalize(Value value) => value.IsNull() ? value : Inner.Normalize(value);
}
