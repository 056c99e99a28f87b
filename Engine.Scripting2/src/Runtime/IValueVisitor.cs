namespace Engine.Scripting2.Runtime;

/// <summary>
/// Receives a value by kind from <see cref="Value.Accept"/>; sequences and records are handed over
/// whole, so the visitor walks their items itself.
/// </summary>
public interface IValueVisitor
{
    ValueTask VisitNull();
    ValueTask VisitText(string text);
    ValueTask VisitNumber(decimal number);
    ValueTask VisitBoolean(bool boolean);
    ValueTask VisitDateTime(DateTimeOffset dateTime);
    ValueTask VisitBinary(Binary binary);
    ValueTask VisitSequence(IReadOnlyList<Value> items);
    ValueTask VisitRecord(IReadOnlyDictionary<string, Value> fields);
}
