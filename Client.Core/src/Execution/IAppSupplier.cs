/*
 * Looks up an app's workflow or nav app workflow within a package, each result possibly absent;
 * GetAppTransient is addressed by version, the other lookups by content key.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public interface IAppSupplier
{
    Task<IMaybe<Workflow>> GetApp(AppId id, AppContentKey contentKey, ApplicationPackageId packageId);
    Task<IMaybe<Workflow>> GetAppTransient(AppId id, AppVersion version, ApplicationPackageId packageId);
    Task<IMaybe<NavAppWorkflow>> GetNavAppWorkflow(AppId id, AppContentKey contentKey, ApplicationPackageId packageId);
    Task<IMaybe<NavAppWorkflow>> GetNavAppWorkflowTransient(AppId id, AppContentKey contentKey, ApplicationPackageId packageId);
    Task<IMaybe<Workflow>> GetAppFromStorageOrTransient(AppId id, AppContentKey contentKey, ApplicationPackageId packageId);
}
