namespace ElbeRix.Framework.Storage;

/// <summary>
/// Reads one entry of a persistent storage.
/// </summary>
public interface IPersistentStorageEntryReader
{
    ValueTask<bool> Exists();

    ValueTask<Stream> Read();
}
