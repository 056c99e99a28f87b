/*
 * Writes one table value as a JSON object through the shared Utf8JsonWriter: the column headers
 * come first, then a rows array holding one array per row. Each cell goes through
 * converter.Switch, which calls the callback that matches the cell's kind. Sequence, record and
 * nested-table cells recurse into writers that use the same writer, so they appear inline in the
 * cell's position. Every WriteStart call must be matched by its WriteEnd in reverse order to keep
 * the JSON well formed.
 */
using System.Text.Json;
using Engine.Parser.Converters;

namespace Engine.Parser.Writers;

internal partial class JsonDataWriterV1<TData>
{
    /// <summary>
    /// Writes a table as {"headers": [{"name", "type"}...], "rows": [[cell...]...]}. Cells are bare
    /// values whose types the readers take from the column headers.
    /// </summary>
    private static async ValueTask WriteTableValue(Utf8JsonWriter writer, IDataWriterConverter<TData> converter,
        IEnumerable<(string Name, FieldType Type)> columns, Func<IAsyncEnumerable<IEnumerable<TData>>> getRowsAsync)
    {
        writer.WriteStartObject();
        writer.WriteTableHeaders(columns);

        writer.WritePropertyName(Utf8PropertyNames.Rows);
        writer.WriteStartArray();
        // getRowsAsync is invoked only here, after the headers are written, and its rows are
        // streamed one by one rather than collected first.
        await foreach (var row in getRowsAsync())
        {
            writer.WriteStartArray();
            foreach (var data in row)
            {
                // The callbacks are positional and must keep the converter's order of kinds; a
                // nested table calls this method again with its own columns and rows factory.
                await converter.Switch(data,
                    writer.WriteNullValue,
                    writer.WriteStringValue,
                    writer.WriteNullableNumber,
                    value => writer.WriteNullableDateTimeOffsetV1(value),
                    writer.WriteNullableDateTimeOffsetV1,
                    writer.WriteNullableBoolean,
                    value => WriteBinaryValue(writer, value),
                    values => WriteSequenceValue(writer, converter, values),
                    value => WriteRecordValue(writer, converter, value),
                    (subColumns, subRows) => WriteTableValue(writer, converter, subColumns, subRows));
            }
            // Closes the current row's array before the next row opens its own.
            writer.WriteEndArray();
        }
        writer.WriteEndArray();

        // Closes the object opened first, after the rows array, so headers and rows sit inside the
        // same table object.
        writer.WriteEndObject();
    }
}
