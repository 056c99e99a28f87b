using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Engine.Parser.Readers;

/// <summary>
/// Asynchronous entry point that reads from a Newtonsoft JsonTextReader rather than
/// System.Text.Json.
/// </summary>
public interface IReader<TDictionary>
{
    /// <summary>
    /// Reads the dictionary on the provided JsonTextReader.
    /// </summary>
    /// <param name="reader">The reader containing the dictionary.</param>
    /// <param name="cancellation">The cancellation token</param>
    /// <returns>The read dictionary.</returns>
    Task<TDictionary> ReadAsync(JsonTextReader reader, CancellationToken cancellation = default);
}
