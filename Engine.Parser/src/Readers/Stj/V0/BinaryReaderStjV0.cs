using System.IO;
using System.Text.Json;


namespace Engine.Parser.Readers.Stj.V0;

/// <summary>
/// Wraps one binary reference that has already been parsed; Read returns the same value each time.
/// </summary>
internal class BinaryReaderStjV0 : IBinaryReader
{
  private readonly BinaryReference _reference;

  private BinaryReaderStjV0(BinaryReference reference) { _reference = reference; }

  public BinaryReference Read() => _reference;

  /// <summary>
  /// Creates a valued binary reader. The reader should be positioned at the start of the object.
  /// </summary>
  /// <param name="reader"></param>
  /// <returns></returns>
  /// <exception cref="InvalidDataException"></exception>
  public static BinaryReaderStjV0 Create(ref Utf8JsonReader reader)
  {
    // Properties must appear in the order "reference" then "expiresAt", and both are required,
    // though "expiresAt" may be null or empty.
    if (reader.TokenType != JsonTokenType.StartObject)
      throw new InvalidDataException($"Expected a JSON object");

    reader.Read();  // move to the first property
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName,Utf8PropertyNames.Reference, "Expected a Reference") ;
    
    reader.Read();
    var reference = reader.GetString();
    if(string.IsNullOrEmpty(reference))
      throw new InvalidDataException("reference is invalid as it is null or empty");

    reader.Read();  // move to the next property
    reader.ValidateTypeAndValue(JsonTokenType.PropertyName,Utf8PropertyNames.ExpiresAt, "Expected a ExpiresAt");
    reader.Read();  // move to the ExpiresAt property value
    var expiresAt = reader.TokenType == JsonTokenType.Null ? null : reader.GetString();
    // validate that the expiresAt is a valid date
    if(!string.IsNullOrEmpty(expiresAt) && !DateTimeOffset.TryParse(expiresAt, out _))
      throw new InvalidDataException("expiresAt is invalid DateTimeOffset");

    // Leaves the reader on the object's EndObject, the last token of the value.
    reader.Read();   // move out of object
    reader.ValidateType(JsonTokenType.EndObject);

    return string.IsNullOrEmpty(expiresAt) 
      ? new BinaryReaderStjV0(new BinaryReference(reference, null)) 
      : new BinaryReaderStjV0(new BinaryReference(reference, DateTimeOffset.Parse(expiresAt)));
  }
}
