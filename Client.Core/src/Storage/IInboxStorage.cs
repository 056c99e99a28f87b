/*
 * Combines the inbox storage reader and writer into one interface.
 */
namespace Client.Core.Storage;

public interface IInboxStorage : IInboxStorageReader, IInboxStorageWriter;
