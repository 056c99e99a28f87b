/*
 * A record for the Blazor client that adds no members of its own. It hands the persistent storage,
 * the session state storage and the settings store unchanged to StorageResolver.
 */
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Storage;
using Client.Shared.Composition;
using Client.Core.Session;

namespace Client.Web.Component.Shared;

public record BlazorStorageResolver(IPersistentStorage RootPersistentStorage, ISessionStateStorage PersistentSessionStorage, ISettingsStore SettingsStore) : StorageResolver(RootPersistentStorage, PersistentSessionStorage, SettingsStore)
{
}
