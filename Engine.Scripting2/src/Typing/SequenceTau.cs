/*
 * The type of a sequence whose items share one element type; its default is the empty sequence.
 */
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

internal sealed record SequenceTau(Tau Element) : Tau
{
    public override string Name => "[" + Element.Name + "]";

    public override Maybe<Value> ToDefault() => Maybe.Some(ValueFactory.Instance.Sequence([]));

    internal override bool Accepts(Tau other) => base.Accepts(other) || other is SequenceTau s && Element.Accepts(s.Element);

    /// <summary>
    /// Builds a new sequence with each item normalized by the element type; a value that is not a
    /// sequence passes unchanged.
    /// </summary>
    internal override Value Normalize(Value value) =>
        value.IsMaterializedSequence(out var items) ? ValueFactory.Instance.Sequence([.. items.Select(Element.Normalize)]) : value;
}
