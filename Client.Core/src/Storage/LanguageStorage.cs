/*
 * Keeps each organization's language list as one JSON entry, keyed by the string form of the
 * organization id. Clear, ClearOrganization, Write and Read run under a static semaphore, so they
 * are serialized across all instances, even ones over different storages. Contains reads without
 * taking it.
 */
using Client.Glossary;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public class LanguageStorage(IPersistentStorage persistentStorage) : ILanguageStorage
{
    public ValueTask<bool> Contains(OrganizationId organizationId)
    {
        return persistentStorage.ContainsEntry(GetEntryKey(organizationId));
    }

    public async ValueTask Clear()
    {
        await LockSemaphore.WaitAsync();
        try
        {
            await persistentStorage.DeleteAll();
        }
        finally
        {
            LockSemaphore.Release();
        }
    }

    public async ValueTask ClearOrganization(OrganizationId organizationId)
    {
        await LockSemaphore.WaitAsync();
        try
        {
            await persistentStorage.DeleteEntry(GetEntryKey(organizationId));
        }
        finally
        {
            LockSemaphore.Release();
        }
    }

    public async ValueTask Write(Contract.LanguageResponseDto languages)
    {
        await LockSemaphore.WaitAsync();
        try
        {
            await WriteInternal(languages);
        }
        finally
        {
            LockSemaphore.Release();
        }
    }

    private async Task WriteInternal(Contract.LanguageResponseDto item)
    {
        // The key comes from the response's own OrganizationId, so each response is stored under
        // the organization it names.
        await persistentStorage.WriteEntry(GetEntryKey(new OrganizationId(item.OrganizationId)), async writer =>
        {
            await System.Text.Json.JsonSerializer.SerializeAsync(writer, item, ClientCoreJsonContext.Default.LanguageResponseDto);
            await writer.FlushAsync();
        });
    }

    public async ValueTask<IMaybe<List<Languages.Language>>> Read(OrganizationId organizationId)
    {
        await LockSemaphore.WaitAsync();
        try
        {
            var stream = await persistentStorage.ReadEntry(GetEntryKey(organizationId));
            await using var _ = stream;
            var content = await System.Text.Json.JsonSerializer.DeserializeAsync(stream, ClientCoreJsonContext.Default.LanguageResponseDto);
            // Deserialization that yields null, such as a JSON null, gives None.
            if (content == null)
                return new ElbeRix.Framework.Util.None<List<Languages.Language>>();
            return content.Languages
                    .Select(l => new Languages.Language(l.Code, l.Name))
                    .ToList()
                    .ToSome();
        }
        catch
        {
            // Any exception while reading or parsing the entry also gives None rather than
            // reaching the caller.
            return new ElbeRix.Framework.Util.None<List<Languages.Language>>();
        }
        finally
        {
            LockSemaphore.Release();
        }
    }

    private static string GetEntryKey(OrganizationId id) => id.ToString();

    /// <summary>
    /// Static, so one lock is shared by every LanguageStorage in the process.
    /// </summary>
    private static readonly SemaphoreSlim LockSemaphore = new(1, 1);
}
