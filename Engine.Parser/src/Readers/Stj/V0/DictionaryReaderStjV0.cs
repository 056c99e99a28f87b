using System.Buffers;
using System.IO;
using System.Text.Json;
using Engine.Parser.Converters;

using Engine.Parser.Converters.V0;

namespace Engine.Parser.Readers.Stj.V0;

internal class DictionaryReaderStjV0<TDictionary, TData> : IUtf8Reader<TDictionary>
{
  private readonly IDataDictionaryConverter<TDictionary, TData> _converters;
  private readonly ISyncDataReaderConverter<TData> _readerConverter;

  public DictionaryReaderStjV0(IDataDictionaryConverter<TDictionary, TData> converters, ISyncDataReaderConverter<TData> readerConverter)
  {
    _converters = converters;
    _readerConverter = readerConverter;
  }

  public TDictionary Read(ReadOnlySpan<byte> utf8Json)
  {
    var reader = new Utf8JsonReader(utf8Json);
    return ReadCore(ref reader);
  }

  public TDictionary Read(ReadOnlySequence<byte> utf8Json)
  {
    var reader = new Utf8JsonReader(utf8Json);
    return ReadCore(ref reader);
  }

  /// <summary>
  /// Expects the reader on the "variables" property name; it returns with the reader on the
  /// EndArray of that list.
  /// </summary>
  private TDictionary ReadCore(ref Utf8JsonReader reader)
  {
    var variables = new List<(string Name, TData Value)>();

    // expects the reader to be positioned at the token after the { Variables & at the property value here
    reader.Read();
    reader.ValidateType(JsonTokenType.StartArray);
    reader.Read();

    // An empty variables array gives an empty list to the converter.
    while (reader.TokenType == JsonTokenType.StartObject)
    {
      ReadContent(ref reader, variables);
    }

    reader.ValidateType(JsonTokenType.EndArray);  // expect the reader to be positioned at the token after the last value
    return _converters.Convert(variables);
  }

  /// <summary>
  /// ReadContent receives the reader positioned on the Object Start token.
  /// </summary>
  /// <param name="reader"></param>
  /// <param name="variables"></param>
  /// <exception cref="System.IO.InvalidDataException"></exception>
  private void ReadContent(ref Utf8JsonReader reader, List<(string Name, TData Value)> variables)
  {
    // Each variable object must list "name", "type" and "value" in that order.
    reader.Read();  // next token should be the Name property
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Name, "Expected a 'name' property");

    reader.Read();
    var variableName = reader.GetString();
    if(string.IsNullOrEmpty(variableName))
      throw new System.IO.InvalidDataException("Invalid variable name, it cannot be empty or null");

    reader.Read();  // next token should be the Type property
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Type, "Expected a 'type' property");

    reader.Read();  // move to the type property value
    var type = FieldTypeConverter.GetFieldType(ref reader);  // this must be the right token type

    reader.Read();   // next token should be the Value property
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Value, "Expected a 'value' property");

    // ReadValue starts on the "value" property name and ends on the variable's EndObject, so the
    // Read below moves to the next variable or the EndArray.
    TData value = ReadValue(ref reader, variableName!, type, _readerConverter);
    variables.Add((variableName!, value));

    // finally advance the reader to the next token which should be the EndArray or last StartObject token
    reader.Read();   
  }

  /// <summary>
  /// Every branch begins on the "value" property name, reads its value, and finishes on the token
  /// after that value, which is the variable's EndObject.
  /// </summary>
  internal static TData ReadValue(ref Utf8JsonReader reader, string variableName, FieldType type, ISyncDataReaderConverter<TData> converter)
  {
    return type switch
    {
      FieldType.Null => ReadNull(ref reader, variableName, converter),
      FieldType.Table => ReadTable(ref reader, variableName, converter),
      FieldType.String => ReadString(ref reader, variableName, converter),
      FieldType.Numeric => ReadNumber(ref reader, variableName, converter),
      FieldType.Boolean => ReadBool(ref reader, variableName, converter),
      FieldType.DateTime => ReadDateTime(ref reader, variableName, converter), 
      FieldType.Binary => ReadBinary(ref reader, variableName, converter),
      FieldType.Sequence => ReadSequence(ref reader, variableName, converter),
      FieldType.Record => ReadRecord(ref reader, variableName, converter),
      _ => throw new System.IO.InvalidDataException("Unknown data type: " + type)
    };
  }

  /// <summary>
  /// Advances the reader to the property value of the variable
  /// </summary>
  /// <param name="reader"></param>
  /// <param name="name"></param>
  /// <param name="converter"></param>
  /// <returns></returns>
  /// <exception cref="System.IO.InvalidDataException"></exception>
  private static TData ReadSequence(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    var sequence =
      SequenceReaderStj<TData>.Create(ref reader, converter, DictionaryReaderStjV0<TDictionary, TData>.ReadValue);
    var value = sequence != null ? converter.ConvertSequence(name, sequence) : default!;
    // The sequence reader stops on the sequence's last token, so this moves onto the variable's
    // EndObject.
    reader.Read();
    return value;
  }

  /// <summary>
  /// Advances to the start of the binary property
  /// </summary>
  /// <param name="reader"></param>
  /// <param name="name"></param>
  /// <param name="converter"></param>
  /// <returns></returns>
  /// <exception cref="System.IO.InvalidDataException"></exception>
  private static TData ReadBinary(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    if (reader.TokenType == JsonTokenType.Null)
    {
      reader.Read();
      return default!;
    }

    var data = reader.TokenType == JsonTokenType.StartObject
      ? converter.ConvertBinary(name, BinaryReaderStjV0.Create(ref reader))
      : converter.ConvertBinary(name, reader.GetString());

    reader.Read();
    return data;
  }

  private static TData ReadTable(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read(); 
    if (reader.TokenType == JsonTokenType.Null)
    {
      reader.Read();
      return default!;
    }

    // The table reader stops on the rows EndArray, so two more tokens must be consumed: the
    // table's brace and the variable's brace.
    var result = converter.ConvertTable(name, TableReaderStjV0<TData>.Create(ref reader, converter, ReadValue));

    // need to advanced past the end of what the reader read, and a object/table is one of the few readers that do not advance the reader,
    //    besides Record and Sequence readers
    reader.Read();                                    // should be the EndObject token that ended the table
    reader.ValidateType(JsonTokenType.EndObject);
    reader.Read();                                    // should be the EndObject token that ended the variable
    reader.ValidateType(JsonTokenType.EndObject);
    return result;
  }

  private static TData ReadNull(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    var data = converter.ConvertNull(name);
    reader.Read();
    return data;
 }

  private static TData ReadString(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    var data = converter.ConvertString(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetString());
    reader.Read();
   return data;
  }

  private static TData ReadNumber(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    var data = converter.ConvertNumber(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetDecimal());
    reader.Read();
    return data;
  }

  private static TData ReadBool(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    var data = converter.ConvertBoolean(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetBoolean());
    reader.Read();
    return data;
  }

  private static TData ReadDateTime(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();
    // Uses DateTime, not the DateTimeOffset used for table cells; a string that does not parse
    // throws FormatException rather than InvalidDataException.
    var data = converter.ConvertDateTime(name, reader.TokenType == JsonTokenType.Null ? null : DateTime.Parse(reader.GetString()!));
    reader.Read();
    return data;
  }

  /// <summary>
  /// Reads a record variable's contents.
  /// </summary>
  /// <remarks>
  /// The reader should be on the first property value of the record on entry. The reader will be positioned on the last
  /// token of the record contents on exit.
  /// </remarks>
  /// <param name="reader"></param>
  /// <param name="name"></param>
  /// <param name="converter"></param>
  /// <returns></returns>
  /// <exception cref="System.IO.InvalidDataException"></exception>
  private static TData ReadRecord(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<TData> converter)
  {
    reader.Read();    // need to advance to the value; reader is coming from the Record property
    if (reader.TokenType == JsonTokenType.Null)
    {
      reader.Read();      
      return default!;
    }

    var record = RecordReaderStj<TData>.Create(ref reader, converter, DictionaryReaderStjV0<TDictionary, TData>.ReadValue);
    // When the record reader returns null, the final Read is skipped, so the reader is not moved
    // onto the variable's EndObject.
    if (record == null)
      return default!;

    var data = converter.ConvertRecord(name, record);
    reader.Read();
    return data;
  }
}
