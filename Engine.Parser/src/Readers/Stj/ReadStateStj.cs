/*
 * Callback through which nested readers read one typed value from a Utf8JsonReader.
 */
using Engine.Parser.Converters;
using System.Text.Json;

namespace Engine.Parser.Readers.Stj;

internal delegate TData ReadValue<TData>(ref Utf8JsonReader reader, string name, FieldType type, ISyncDataReaderConverter<TData> converter);
