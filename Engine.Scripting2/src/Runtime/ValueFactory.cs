namespace Engine.Scripting2.Runtime;

public sealed class ValueFactory
{
    private static readonly Value NullValue = new(ValueKind.Null, null);

    public static ValueFactory Instance { get; } = new();

    public Value Null() => NullValue;
    public Value Text(string text) => new(ValueKind.Text, text);
    public Value Number(decimal number) => new(ValueKind.Number, number);
    public Value Boolean(bool boolean) => new(ValueKind.Boolean, boolean);
    public Value DateTime(DateTimeOffset dateTime) => new(ValueKind.DateTime, dateTime);

    /// <summary>
    /// A date-time without offset takes the offset its kind implies (local for unspecified).
    /// </summary>
    public Value DateTime(DateTime dateTime) => DateTime(new DateTimeOffset(dateTime));

    /// <summary>
    /// A binary whose content stays in the storage under the id; size 0 means it is not known.
    /// </summary>
    public Value Binary(IReadonlyStorage storage, StorageEntryId id, long size) => new(ValueKind.Binary, new Binary(storage, id, size));

    public Value Sequence(IReadOnlyList<Value> items) => new(ValueKind.Sequence, items);
    public Value Record(IReadOnlyDictionary<string, Value> fields) => new(ValueKind.Record, fields);
    public Value Function(Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> function) => new(ValueKind.Function, function);
    internal Value Queryable(ModuleMap<Value> module) => new(ValueKind.Queryable, module);
}
