/*
 * Serialization exception raised when language data cannot be read from JSON.
 */
namespace Client.Core.Languages;

public class LanguageSerializationException(string message) : System.Runtime.Serialization.SerializationException(message);
