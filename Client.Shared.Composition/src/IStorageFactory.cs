/*
 * Declares an asynchronous factory for a storage resolver of type T.
 */
namespace Client.Shared.Composition;

public interface IStorageFactory<T> where T:StorageResolver
{
    ValueTask<T> Create();
}
