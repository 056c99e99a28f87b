/*
 * Persists the job-state snapshot as JSON in a single storage entry, using the source-generated
 * serializer context. Read returns none when the entry does not exist or the JSON deserialises to
 * null. Clear asks the writer to clear the entry only if it exists.
 */
using System.Text.Json;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public class JobStateStorage : IJobStateStorage
{
    private readonly IPersistentStorageEntryReader _reader;
    private readonly IPersistentStorageEntryWriter _writer;

    public JobStateStorage(IPersistentStorageEntryReader reader, IPersistentStorageEntryWriter writer)
    {
        _reader = reader;
        _writer = writer;
    }

    public async Task<IMaybe<JobStates>> Read()
    {
        if (!await _reader.Exists())
        {
            return Actually.No<JobStates>();
        }
        // The stream is disposed asynchronously when the method returns, after deserialisation has
        // finished.
        await using var stream = await _reader.Read();
        return (await JsonSerializer.DeserializeAsync(stream, ClientCoreJsonContext.Default.JobStates)) is { } result
            ? Actually.Yes(result)
            : Actually.No<JobStates>();
    }

    public async Task Write(JobStates state)
    {
        await _writer.Write(async stream =>
            await JsonSerializer.SerializeAsync(stream, state, ClientCoreJsonContext.Default.JobStates));
    }

    public async Task Clear()
    {
        if (await _reader.Exists())
        {
            await _writer.Clear();
        }
    }
}
