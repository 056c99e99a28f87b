namespace ElbeRix.Framework.Storage;

/// <summary>
/// Writes one entry of a persistent storage.
/// </summary>
public interface IPersistentStorageEntryWriter
{
    ValueTask Write(Func<Stream, ValueTask> write);

    ValueTask Clear();
}
