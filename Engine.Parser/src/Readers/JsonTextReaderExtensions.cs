/*
 * Guard helpers that throw InvalidDataException when a Newtonsoft JsonReader's current token isn't
 * the expected kind or text.
 */
using System.IO;
using Newtonsoft.Json;

namespace Engine.Parser.Readers;

internal static class JsonTextReaderExtensions
{
    public static void ValidateTypeAndValue(this JsonReader reader, JsonToken token, string value, string error)
    {
        // The value must be a string with an exact, case-sensitive match; a number or null value
        // fails the check.
        if (reader.TokenType != token || !(reader.Value is string text && text == value))
        {
            throw new InvalidDataException(error);
        }
    }

    public static void ValidateType(this JsonReader reader, JsonToken token, string error)
    {
        if (reader.TokenType != token)
        {
            throw new InvalidDataException(error);
        }
    }
}
