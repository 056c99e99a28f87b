/*
 * Maps a storage sector onto a folder, joining keys and ids to its path as they stand, so they
 * must be valid file names. Every method finishes synchronously and returns an already completed
 * ValueTask. Nothing is created on disk until WriteEntry. In a sector never written to, listings
 * are empty, while ReadEntry throws from File.OpenRead.
 */
namespace ElbeRix.Framework.Storage;

/// <summary>
/// Keeps a sector as a folder: each entry is a file named by its key, each subsector a folder
/// named by its id. Folders are made when an entry is first written.
/// </summary>
public sealed class IOFilePersistentStorage : IPersistentStorage
{
    private readonly string _path;

    private IOFilePersistentStorage(string path) => _path = path;

    public static IOFilePersistentStorage Create(string path) => new(path);

    public ValueTask<bool> ContainsEntry(string key) => ValueTask.FromResult(File.Exists(EntryPath(key)));

    public ValueTask<Stream> ReadEntry(string key) => ValueTask.FromResult<Stream>(File.OpenRead(EntryPath(key)));

    public async ValueTask WriteEntry(string key, Func<Stream, ValueTask> write)
    {
        // Also makes missing parent folders and does nothing when the folder exists, so the first
        // write into a new subsector works.
        Directory.CreateDirectory(_path);
        // File.Create empties an existing file, which gives the overwrite the interface asks for.
        await using var stream = File.Create(EntryPath(key));
        await write(stream);
    }

    public ValueTask DeleteEntry(string key)
    {
        if (File.Exists(EntryPath(key)))
            File.Delete(EntryPath(key));
        return ValueTask.CompletedTask;
    }

    public ValueTask<IEnumerable<string>> GetEntries() => Names(Directory.EnumerateFiles);

    /// <summary>
    /// Removes the sector's own folder as well; a later WriteEntry makes it again.
    /// </summary>
    public ValueTask DeleteAll() => DeleteFolder(_path);

    public IPersistentStorage Subsector(string id) => new IOFilePersistentStorage(Path.Combine(_path, id));

    public ValueTask<bool> ContainsSubsector(string id) => ValueTask.FromResult(Directory.Exists(Path.Combine(_path, id)));

    public ValueTask DeleteSubsector(string id) => DeleteFolder(Path.Combine(_path, id));

    public ValueTask<IEnumerable<string>> GetSubsectorsIds() => Names(Directory.EnumerateDirectories);

    public async ValueTask CombSubsectors(Func<string, bool> keep)
    {
        // The ids come as a list made beforehand, so deleting folders inside the loop does not
        // disturb the enumeration.
        foreach (var id in (await GetSubsectorsIds()).Where(id => !keep(id)))
            await DeleteSubsector(id);
    }

    private string EntryPath(string key) => Path.Combine(_path, key);

    /// <summary>
    /// ToList takes the names at once; a missing folder gives an empty list instead of an
    /// exception.
    /// </summary>
    private ValueTask<IEnumerable<string>> Names(Func<string, IEnumerable<string>> enumerate) =>
        ValueTask.FromResult<IEnumerable<string>>(Directory.Exists(_path) ? enumerate(_path).Select(p => Path.GetFileName(p)).ToList() : []);

    private static ValueTask DeleteFolder(string path)
    {
        // Recursive delete, taking every entry and subsector with it; a folder that is not there
        // is left alone.
        if (Directory.Exists(path))
            Directory.Delete(path, true);
        return ValueTask.CompletedTask;
    }
}
