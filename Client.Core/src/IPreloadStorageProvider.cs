/*
 * Gives storage per preload resource id and the preload state storage, and deletes a resource's
 * storage.
 */
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

public interface IPreloadStorageProvider
{
    IPreloadResourceStorage GetPreloadResourceStorage(PreloadResourceId id);
    IPreloadStateStorage GetPreloadStateStorage();
    ValueTask DeletePreloadResourceStorage(PreloadResourceId id);
}
