/*
 * Gives flow scripts a local storage partitioned by installation, organization, environment and
 * user, nested in that order under the given storage.
 */
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace Client.Core.Storage
{
    public class FlowScriptLocalStorageProvider : IFlowScriptLocalStorageProvider
    {
        private readonly IPersistentStorage _persistentStorage;
        private readonly IEnvironmentKeyProvider _environmentKeyProvider;

        public FlowScriptLocalStorageProvider(
            IPersistentStorage persistentStorage,
            IEnvironmentKeyProvider environmentKeyProvider)
        {
            _persistentStorage = persistentStorage;
            _environmentKeyProvider = environmentKeyProvider;
        }

        public ILocalStorage CreateFlowScriptLocalStorage()
        {
            // The environment key is read at each call, so a storage created before an environment
            // change still points at the old partition.
            return new PersistentFlowScriptLocalStorage(GetStorage(_environmentKeyProvider.GetCurrentEnvironmentKey(null)));   
        }

        public async ValueTask Clear()
        {
            // Deletes only the current key's partition; data stored for other users or
            // environments stays.
            await GetStorage(_environmentKeyProvider.GetCurrentEnvironmentKey(null)).DeleteAll();
        }
        
        private IPersistentStorage GetStorage(UniqueEnvironmentKey key)
        {
            return _persistentStorage
                .Subsector(key.Installation.ToString())
                .Subsector(key.Organization.Value.ToShortGuid())
                .Subsector(key.Environment.Value.ToShortGuid())
                .Subsector(key.User.ToShortGuid());
        }
    }
}
