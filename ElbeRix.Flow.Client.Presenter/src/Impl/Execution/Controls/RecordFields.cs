using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// Reads the records and sequences that a control's value or options describe it with; a field
/// that is missing, or a value of another kind, reads as null, no items or no text.
/// </summary>
internal static class RecordFields
{
    public static Value Field(this Value record, string name) =>
        record.IsRecord(out var fields) && fields.TryGetValue(name, out var field) ? field : ValueFactory.Instance.Null();

    public static IReadOnlyList<Value> Items(this Value sequence) => sequence.IsMaterializedSequence(out var items) ? items : [];

    public static IMaybe<string> Text(this Value value) => ValueTexts.Of(value).ToMaybeIfNotEmpty();
}
