using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Engine.Parser.Writers;

/// <summary>
/// Writes TData values back to JSON, the reverse direction of IReader and IUtf8Reader.
/// </summary>
public interface IWriter<TData>
{
    /// <summary>
    /// Media type that describes the output this writer produces.
    /// </summary>
    string ContentType { get; }
    /// <summary>
    /// Write a data dictionary to a JSON stream.
    /// </summary>
    /// <param name="writer">Object to which the serialized JSON data is written.</param>
    /// <param name="things">The data dictionary to be serialized.</param>
    /// <param name="cancellation">The token to stop the operation. The operation will stop temporarily when the buffer is full allowing the caller to process the buffer and then resume.</param>
    ValueTask WriteAsync(Utf8JsonWriter writer, IEnumerable<KeyValuePair<string, TData>> things, CancellationToken cancellation = default);
}
