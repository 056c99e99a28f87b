/*
 * Parses a JSON table object into a forward-only row reader. The object must hold a header array
 * of name/type objects followed by a rows array of arrays. Create reads the headers first, so each
 * row cell can be decoded by its column's type. Nested tables, records, sequences and binary
 * objects are read recursively through the converter and the supplied value callback. All rows are
 * buffered in memory before the reader is returned. Callers then step through them with Read and
 * index cells with GetNextValue.
 */
using System.Buffers;
using System.IO;
using System.Text.Json;
using Engine.Parser.Converters;

using Engine.Parser.Readers.Stj.V1;

namespace Engine.Parser.Readers.Stj.V1;

internal class TableReaderStjV1<T> : ISyncTableReader<T>
{
  /// <summary>
  /// Each array holds one converted value per column, in header order.
  /// </summary>
  private readonly List<T[]> _rows;
  /// <summary>
  /// Starts before the first row, so the first Read call moves to row 0.
  /// </summary>
  private int _currentRow = -1; 

  private TableReaderStjV1(IReadOnlyList<(string name, FieldType type)> columns, List<T[]> rows)
  {
    Columns = columns;
    _rows = rows;
  }

  public IReadOnlyList<(string Name, FieldType Type)> Columns { get; }

  /// <summary>
  /// The reader must be on the table's StartObject. On return it sits on the EndArray of the rows
  /// array, not the table's EndObject, so the caller must advance one more token, as ReadTableCell
  /// does.
  /// </summary>
  public static TableReaderStjV1<T> Create(ref Utf8JsonReader reader, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
  {
    if (reader.TokenType != JsonTokenType.StartObject)
      throw new InvalidDataException($"Expected a JSON object");

    reader.Read(); // move to first property within object
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Headers, "Expected table headers");
    // Leaves the reader on the EndArray that closes the headers, so the next Read reaches the rows
    // property.
    var columns = ReadColumns(ref reader);

    reader.Read();
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Rows, "Expected table rows");

    reader.Read();  // at start of Array of rows
    reader.ValidateType(JsonTokenType.StartArray);
    var rows = ReadRows(ref reader, columns, converter, readValue);

    return new TableReaderStjV1<T>(columns, rows);
  }

  private static List<(string name, FieldType type)> ReadColumns(ref Utf8JsonReader reader)
  {
    var columns = new List<(string name, FieldType type)>();

    reader.Read(); // expect to be on start of Array
    reader.ValidateType(JsonTokenType.StartArray);

    reader.Read(); // move into array
    // An empty headers array stops this loop at once. The result is a table with zero columns.
    while (reader.TokenType == JsonTokenType.StartObject)
    {
      ReadHeaderRow(ref reader, columns);
    }
    return columns;
  }

  private static void ReadHeaderRow(ref Utf8JsonReader reader, List<(string name, FieldType type)> columns)
  {
    // Each header object must list "name" before "type". Any other property order fails
    // validation.
    reader.Read();  // move to the header property value; either "name" or "type" in V1
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Name, "Expected a name");

    reader.Read();  // move to the value after the name property
    var name = reader.GetString();
    if (string.IsNullOrEmpty(name))
      throw new InvalidDataException("Column name is invalid as it is null or empty");

    reader.Read(); // skip over the name value
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Type, "Expected a type");

    reader.Read();
    var type = FieldTypeConverter.GetFieldType(ref reader);

    columns.Add((name, type));

    // expect to end object
    reader.Read();  
    reader.ValidateType(JsonTokenType.EndObject);

    // move to the next header property
    reader.Read();
  }

  /// <summary>
  /// For example, headers [id: Numeric, tags: Sequence] with rows [[1,[...]],[2,null]] give two
  /// arrays of two values each. A row with more cells than headers fails the EndArray check.
  /// </summary>
  private static List<T[]> ReadRows(ref Utf8JsonReader reader, List<(string name, FieldType type)> columns, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
  {
    var rows = new List<T[]>();

    // already at the start of the array of rows
    reader.Read();
    var cellCount = columns.Count;

    while(reader.TokenType == JsonTokenType.StartArray)
    {
      reader.Read();

      var row = new T[cellCount];
      for (int i = 0; i < cellCount; i++)
      {
        var (name, type) = columns[i];
        // Cell readers must leave the reader on the cell's last token. The Read below then lands
        // on the next cell or the row's EndArray.
        row[i] = ReadCellValue(ref reader, name, type, converter, readValue);
        reader.Read();  // move to the next cell value
      }

      // expect to end array
      reader.ValidateType(JsonTokenType.EndArray);

      reader.Read();
      rows.Add(row);
    }

    return rows;
  }

  private static T ReadCellValue(ref Utf8JsonReader reader, string name, FieldType type, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
  {
    // JSON null cells of type Null, Binary, Sequence, Record and Table yield default rather than a
    // converter call. String, Numeric, Boolean and DateTime instead pass null to the converter.
    return type switch
    {
      FieldType.Null => converter.ConvertNull(name),
      FieldType.String => converter.ConvertString(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetString()),
      FieldType.Numeric => ReadNumericCell(ref reader, name, converter),
      FieldType.Boolean => converter.ConvertBoolean(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetBoolean()),
      FieldType.DateTime => ReadDateTimeCell(ref reader, name, converter),
      FieldType.Binary => ReadBinaryCell(ref reader, name, converter),
      FieldType.Sequence => ReadSequenceCell(ref reader, name, converter, readValue),
      FieldType.Record => ReadRecordCell(ref reader, name, converter, readValue),
      FieldType.Table => ReadTableCell(ref reader, name, converter, readValue),
      _ => throw new System.IO.InvalidDataException($"Unknown field type: {type}")
    };
  }

  private static T ReadNumericCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return converter.ConvertNumber(name, null);

    return converter.ConvertNumber(name, reader.GetDecimal());
  }

  private static T ReadDateTimeCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return converter.ConvertDateTimeOffset(name, null);

    // The cell text goes through ReadNullableDateTimeOffset and is stored as a DateTimeOffset
    // rather than a DateTime.
    return converter.ConvertDateTimeOffset(name, ReaderExtensions.ReadNullableDateTimeOffset(reader.GetString()));
  }

 /// <summary>
 /// Reads a binary cell value. The value can either be a string or a JSON object
 /// </summary>
 /// <param name="reader"></param>
 /// <param name="name"></param>
 /// <param name="converter"></param>
 /// <returns></returns>
 /// <exception cref="System.IO.InvalidDataException"></exception>
  private static T ReadBinaryCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return default!;

    // the value can either be a string or a JSON object
    if (reader.TokenType == JsonTokenType.StartObject)
      return converter.ConvertBinary(name, BinaryReaderStjV1.Create(ref reader));
    else
      return converter.ConvertBinary(name, reader.GetString() );
  }

  private static T ReadSequenceCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter,
    ReadValue<T> readValue)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return default!;

    var sequence = SequenceReaderStj<T>.Create(ref reader, converter, readValue);
    return sequence != null ? converter.ConvertSequence(name, sequence) : default!;
  }

  private static T ReadRecordCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter,
    ReadValue<T> readValue)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return default!;

    var record = RecordReaderStj<T>.Create(ref reader, converter, readValue);
    return record != null ? converter.ConvertRecord(name, record) : default!;
  }

  private static T ReadTableCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter,
    ReadValue<T> readValue)
  {
    if (reader.TokenType == JsonTokenType.Null)
      return default!;

    // Create stops on the nested rows' EndArray. The Read below moves onto the nested table's
    // EndObject, as the row loop expects.
    var table = TableReaderStjV1<T>.Create(ref reader, converter, readValue);
    var tableResult = converter.ConvertTable(name, table);
    reader.Read();  // need to be on the EndObject token
    reader.ValidateType(JsonTokenType.EndObject);
    return tableResult;
  }

  public bool Read()
  {
    // Once past the last row, this keeps returning false. An empty table returns false on the
    // first call.
    _currentRow++;
    return _currentRow < _rows.Count;
  }

  /// <summary>
  /// Valid only after Read has returned true. The ordinal is a zero-based index into Columns.
  /// </summary>
  public T GetNextValue(int ordinal)
  {
    return _rows[_currentRow][ordinal];
  }
}
