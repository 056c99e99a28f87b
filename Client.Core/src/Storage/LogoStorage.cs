/*
 * Keeps one logo stream per organization, keyed by the string form of the organization id. Clear,
 * Write, Remove and Read run under a per-instance semaphore. Read copies the entry into memory
 * while holding the lock and returns the copy, so the caller's stream does not depend on the
 * storage entry once the lock is released.
 */
using Client.Glossary;
using ElbeRix.Framework.Storage;

namespace Client.Core.Storage;

public class LogoStorage(IPersistentStorage persistentStorage) : ILogoStorage
{
    public ValueTask<bool> Contains(OrganizationId organizationId)
    {
        return persistentStorage.ContainsEntry(GetEntryKey(organizationId));
    }

    public async ValueTask Clear()
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            await persistentStorage.DeleteAll();
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    /// <summary>
    /// The callback receives the entry's stream and writes the logo bytes into it.
    /// </summary>
    public async Task Write(OrganizationId id, Func<Stream, ValueTask> stream)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            await persistentStorage.WriteEntry(GetEntryKey(id), stream);
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    public async Task Remove(OrganizationId id)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            // Removing a logo that is absent does nothing.
            if (await persistentStorage.ContainsEntry(GetEntryKey(id)))
                await persistentStorage.DeleteEntry(GetEntryKey(id));
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    public async ValueTask<Stream> Read(OrganizationId id)
    {
        var memory = new MemoryStream();
        await _lockSemaphore.WaitAsync();
        try
        {
            var stream = await persistentStorage.ReadEntry(GetEntryKey(id));
            await stream.CopyToAsync(memory);
            await stream.FlushAsync();
            await stream.DisposeAsync();

            // Rewound so the caller reads from the start; the caller owns the returned stream and
            // must dispose it.
            memory.Position = 0;
            return memory;
        }
        catch
        {
            // On failure the copy is disposed and the exception passes on to the caller.
            await memory.DisposeAsync();
            throw;
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    private static string GetEntryKey(OrganizationId id) => id.ToString();
    private readonly SemaphoreSlim _lockSemaphore = new(1, 1);
}
