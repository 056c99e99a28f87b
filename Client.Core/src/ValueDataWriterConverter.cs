/*
 * Dispatches a runtime Value to the writer callback for its kind, checking kinds in a fixed order
 * so the first match wins. Stored binaries are written by reference, and sequences are awaited as
 * whole lists. Values with no storable form, such as in-memory binaries, functions and queryables,
 * are written as null.
 */
using Engine.Scripting2.Runtime;

namespace Client.Core;

public class ValueDataWriterConverter : Engine.Parser.Converters.IDataWriterConverter<Value>
{
    public async ValueTask Switch(
        Value value,
        Action onNull,
        Action<string> onString,
        Action<decimal?> onNumber,
        Action<DateTime?> onDateTime,
        Action<DateTimeOffset?> onDateTimeOffset,
        Action<bool?> onBoolean,
        Action<Engine.Parser.Readers.BinaryReference> onBinary,
        Func<IEnumerable<Value>, ValueTask> onSequence,
        Func<IEnumerable<KeyValuePair<string, Value>>, ValueTask> onRecord,
        Func<IEnumerable<(string Name, Engine.Parser.FieldType Type)>, Func<IAsyncEnumerable<IEnumerable<Value>>>, ValueTask> onTable)
    {
        // A null reference, unlike a Value holding Null, is treated as an internal bug and throws.
        if (value is null)
        {
            throw new ElbeRix.Framework.ProgrammerSanityException("This should never be possible to happen in Runtime.");
        }

        if (value.IsNull())
        {
            onNull();
        }
        else if (value.IsText(out var text))
        {
            onString(text);
        }
        else if (value.IsNumber(out var number))
        {
            onNumber(number);
        }
        else if (value.IsDateTime(out var dateTime))
        {
            // Every date-time Value is written through the offset callback.
            onDateTimeOffset(dateTime);
        }
        else if (value.IsBoolean(out var boolean))
        {
            onBoolean(boolean);
        }
        else if (value.IsBinary(out var binary))
        {
            if (binary.IsStored(out var id, out _))
            {
                // Only the stored id is passed; the second part of the reference is left null.
                onBinary(new Engine.Parser.Readers.BinaryReference(id.Value, null));
            }
            else
            {
                onNull(); // In-memory binaries have no stable reference
            }
        }
        else if (value.IsSequence())
        {
            if (value.IsMaterializedSequence(out var materializedSequence))
            {
                await onSequence(materializedSequence);
            }
            else if (value.IsSequence(out var asyncSequence))
            {
                // Lazy sequences are fully buffered before the callback runs, so large streams are
                // held in memory.
                await onSequence(await asyncSequence.ToListAsync());
            }
            else
            {
                // A sequence that is neither materialized nor async is written as null.
                onNull();
            }
        }
        else if (value.IsRecord(out var record))
        {
            await onRecord(record);
        }
        else if (value.IsFunction(out _) || value.IsQueryable(out _))
        {
            // These are runtime-only transient objects that cannot be serialized to data storage.
            onNull();
        }
    }
}
