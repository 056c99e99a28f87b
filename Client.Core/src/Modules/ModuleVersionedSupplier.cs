using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace Client.Core.Modules;

/// <summary>
/// The modules of one package at the versions a run pins; the version is looked up on each call.
/// </summary>
public sealed class ModuleVersionedSupplier(IModuleSupplier supplier, ApplicationPackageId packageId, Func<ModuleId, IMaybe<ModuleVersion>> versionOf) : IModuleVersionedSupplier
{
    public ValueTask<IMaybe<FlowScriptModule>> GetModule(ModuleId moduleId) => supplier.GetModule(moduleId, versionOf(moduleId), packageId);

    public IMaybe<KeyValuePair<ModuleId, ModuleVersion>> GetModuleVersion(ModuleId moduleId) =>
        versionOf(moduleId).Select(version => new KeyValuePair<ModuleId, ModuleVersion>(moduleId, version));
}
