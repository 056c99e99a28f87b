/*
 * Exercises a file-backed persistent storage rooted in a fresh temporary folder per test instance,
 * where entries are files and subsectors are nested folders under that root. The constructor
 * creates the storage and Dispose deletes the folder, so each test starts empty and leaves nothing
 * on disk. Write and Read wrap the stream callbacks so the tests can work in UTF-8 text.
 */
using System.Text;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Framework.Tests;

public sealed class FileStorageTests : IDisposable
{
    /// <summary>
    /// A new Guid in the folder name keeps test instances, which xUnit creates per test, from
    /// sharing a root.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "fw-storage-" + Guid.NewGuid());
    private readonly IPersistentStorage _storage;

    public FileStorageTests() => _storage = IOFilePersistentStorage.Create(_root);

    /// <summary>
    /// The Exists check is needed because a test that calls DeleteAll has already removed the root.
    /// </summary>
    public void Dispose()
    {
        if (Directory.Exists(_root))
            Directory.Delete(_root, true);
    }

    /// <summary>
    /// Text is encoded as UTF-8, which is also what the StreamReader in Read decodes by default.
    /// </summary>
    private static ValueTask Write(IPersistentStorage storage, string key, string text) =>
        storage.WriteEntry(key, stream => stream.WriteAsync(Encoding.UTF8.GetBytes(text)));

    private static async Task<string> Read(IPersistentStorage storage, string key)
    {
        // Disposing the stream releases the file before Dispose tries to delete the folder.
        await using var stream = await storage.ReadEntry(key);
        return await new StreamReader(stream).ReadToEndAsync();
    }

    [Fact]
    public async Task Entries_are_files_that_are_written_over_read_listed_and_deleted()
    {
        await Write(_storage, "a", "first");
        // "2" is shorter than "first", so reading back exactly "2" proves the old content was
        // replaced, not overwritten in place.
        await Write(_storage, "a", "2");
        await Write(_storage, "b", "other");

        Assert.Equal("2", await Read(_storage, "a"));
        // Reading the raw file at root/a shows the key is used directly as the file name.
        Assert.Equal("2", await File.ReadAllTextAsync(Path.Combine(_root, "a")));
        // Order() is applied because the listing order is not assumed.
        Assert.Equal(["a", "b"], (await _storage.GetEntries()).Order());

        await _storage.DeleteEntry("a");

        Assert.False(await _storage.ContainsEntry("a"));
        Assert.True(await _storage.ContainsEntry("b"));
    }

    [Fact]
    public async Task Subsectors_are_nested_folders_made_on_first_write()
    {
        var nested = _storage.Subsector("x").Subsector("y");

        // Building the subsector chain creates no folders: "x" is absent and the nested sector
        // lists no entries.
        Assert.False(await _storage.ContainsSubsector("x"));
        Assert.Empty(await nested.GetEntries());

        await Write(nested, "e", "deep");

        Assert.True(File.Exists(Path.Combine(_root, "x", "y", "e")));
        // A newly built chain of Subsector calls reaches the same data, so subsectors are found by
        // path alone.
        Assert.Equal("deep", await Read(_storage.Subsector("x").Subsector("y"), "e"));
        Assert.Equal(["x"], await _storage.GetSubsectorsIds());
        // Root entries list only files directly in the root, not those inside subsector folders.
        Assert.Empty(await _storage.GetEntries());
    }

    [Fact]
    public async Task Deleting_and_combing_remove_only_what_they_name()
    {
        foreach (var id in new[] { "keep", "drop", "gone" })
            await Write(_storage.Subsector(id), "e", id);
        await Write(_storage, "top", "t");

        await _storage.DeleteSubsector("gone");
        // Deleting a subsector or an entry that was never written must not throw.
        await _storage.DeleteSubsector("never-made");
        await _storage.Subsector("never-made").DeleteEntry("e");
        // The predicate names what to keep: "keep" survives and "drop" is removed, while root
        // entries such as "top" stay.
        await _storage.CombSubsectors(id => id == "keep");

        Assert.Equal(["keep"], await _storage.GetSubsectorsIds());
        Assert.True(await _storage.ContainsEntry("top"));

        await _storage.DeleteAll();

        Assert.False(Directory.Exists(_root));
        // Listing subsectors still works after the root folder is gone and returns nothing.
        Assert.Empty(await _storage.GetSubsectorsIds());
    }
}
