/*
 * Visits a value and writes it through one Utf8JsonWriter, keeping count of how deep it is inside
 * sequences and records. Every scalar goes through Write, and so does every closing bracket. Write
 * flushes only at depth zero, so the JSON reaches the stream once, after the whole top-level value
 * is written. A binary's content is copied to the treasurer before its reference is written, so a
 * reader can find it there.
 */
using System.Text.Json;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Values;

/// <summary>
/// Writes a value as JSON: null, texts, numbers, booleans, sequences and records as such, a date-time as
/// <c>{"$date": "o"-formatted}</c>, a binary as <c>{"$binary": id, "size": n}</c> with its content copied
/// to the treasurer first.
/// </summary>
public sealed class ValueWriter(ITreasurer treasurer, Stream stream) : IValueVisitor
{
    private readonly Utf8JsonWriter _json = new(stream);
    private readonly StorageToTreasureAdapter _target = new(treasurer);
    /// <summary>
    /// The number of sequences and records open around the item being written.
    /// </summary>
    private int _depth;

    public ValueTask VisitNull() => Write(() => _json.WriteNullValue());
    public ValueTask VisitText(string text) => Write(() => _json.WriteStringValue(text));
    public ValueTask VisitNumber(decimal number) => Write(() => _json.WriteNumberValue(number));
    public ValueTask VisitBoolean(bool boolean) => Write(() => _json.WriteBooleanValue(boolean));

    public ValueTask VisitDateTime(DateTimeOffset dateTime) => Write(() =>
    {
        _json.WriteStartObject();
        // The "o" round-trip format, which ValueReader parses back with RoundtripKind.
        _json.WriteString("$date", dateTime.ToString("o"));
        _json.WriteEndObject();
    });

    public async ValueTask VisitBinary(Binary binary)
    {
        // Done first, so the content is in the treasurer by the time its id appears in the JSON;
        // the copy is skipped when the treasurer has the id already.
        await ValueMaterializer.Copy(binary, _target);
        await Write(() =>
        {
            _json.WriteStartObject();
            _json.WriteString("$binary", binary.Id.Value);
            _json.WriteNumber("size", binary.Size);
            _json.WriteEndObject();
        });
    }

    public async ValueTask VisitSequence(IReadOnlyList<Value> items)
    {
        // Depth rises before the items so their writes do not flush, and falls before the end
        // marker. For [1,[2]]: 1 is written at depth 1, 2 at depth 2, and the inner end at depth 1
        // with no flush. The outer end is written at depth 0 and flushes everything.
        _depth++;
        _json.WriteStartArray();
        foreach (var item in items)
            await item.Accept(this);
        _depth--;
        await Write(_json.WriteEndArray);
    }

    public async ValueTask VisitRecord(IReadOnlyDictionary<string, Value> fields)
    {
        // Same depth rule as sequences; WritePropertyName is not passed through Write, since the
        // field's own value always follows it.
        _depth++;
        _json.WriteStartObject();
        foreach (var (name, field) in fields)
        {
            _json.WritePropertyName(name);
            await field.Accept(this);
        }
        _depth--;
        await Write(_json.WriteEndObject);
    }

    private async ValueTask Write(Action write)
    {
        write();
        if (_depth == 0)
            await _json.FlushAsync();
    }
}
