/*
 * Parses the whole stream into a JSON document when the reader is built, then rebuilds the value
 * recursively from it. Strings, numbers, booleans and arrays map directly. An object with "$date"
 * becomes a date-time, one with "$binary" becomes a binary, any other object becomes a record, and
 * JSON null becomes null. Binaries point at a storage adapter over the treasurer, so their content
 * is read from there and not from the stream. Dispose frees the parsed document.
 */
using System.Globalization;
using System.Text.Json;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Values;

/// <summary>
/// Reads a value that <see cref="ValueWriter"/> wrote; its binaries keep their content in the treasurer.
/// </summary>
public sealed class ValueReader(ITreasurer treasurer, Stream stream) : IDisposable
{
    /// <summary>
    /// The stream is read to its end here, in the constructor; disposing the stream stays with the
    /// caller, as ValueStore does.
    /// </summary>
    private readonly JsonDocument _document = JsonDocument.Parse(stream);
    private readonly StorageToTreasureAdapter _storage = new(treasurer);

    public Value Read() => Read(_document.RootElement);

    public void Dispose() => _document.Dispose();

    private Value Read(JsonElement element)
    {
        var factory = ValueFactory.Instance;
        // Numbers come back as decimal, as the writer writes them; GetDecimal throws for a number
        // that decimal cannot hold.
        return element.ValueKind switch
        {
            JsonValueKind.String => factory.Text(element.GetString()!),
            JsonValueKind.Number => factory.Number(element.GetDecimal()),
            JsonValueKind.True or JsonValueKind.False => factory.Boolean(element.GetBoolean()),
            JsonValueKind.Array => factory.Sequence([.. element.EnumerateArray().Select(Read)]),
            JsonValueKind.Object when element.TryGetProperty("$date", out var date) =>
                factory.DateTime(DateTimeOffset.Parse(date.GetString()!, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)),
            JsonValueKind.Object when element.TryGetProperty("$binary", out var id) =>
                factory.Binary(_storage, new StorageEntryId(id.GetString()!), element.GetProperty("size").GetInt64()),
            JsonValueKind.Object => factory.Record(element.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value))),
            _ => factory.Null(),
        };
    }
}
