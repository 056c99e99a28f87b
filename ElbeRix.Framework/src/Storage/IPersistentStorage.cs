namespace ElbeRix.Framework.Storage;

/// <summary>
/// A sector of persistent storage: named entries (byte streams) and named subsectors, which are
/// sectors of their own.
/// </summary>
public interface IPersistentStorage
{
    ValueTask<bool> ContainsEntry(string key);

    ValueTask<Stream> ReadEntry(string key);

    /// <summary>
    /// Creates or overwrites the entry with what the writer writes to the stream.
    /// </summary>
    ValueTask WriteEntry(string key, Func<Stream, ValueTask> write);

    ValueTask DeleteEntry(string key);

    ValueTask<IEnumerable<string>> GetEntries();

    /// <summary>
    /// Deletes the entries and subsectors of this sector.
    /// </summary>
    ValueTask DeleteAll();

    /// <summary>
    /// The subsector with this id; it needs not exist yet.
    /// </summary>
    IPersistentStorage Subsector(string id);

    ValueTask<bool> ContainsSubsector(string id);

    ValueTask DeleteSubsector(string id);

    ValueTask<IEnumerable<string>> GetSubsectorsIds();

    /// <summary>
    /// Deletes every subsector whose id the predicate does not keep.
    /// </summary>
    ValueTask CombSubsectors(Func<string, bool> keep);
}
