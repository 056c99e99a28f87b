using Client.Glossary;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace Client.Core.Modules;

/// <summary>
/// Supplies the script modules of a package; without a version the supplier picks one itself.
/// </summary>
public interface IModuleSupplier
{
    ValueTask<IMaybe<FlowScriptModule>> GetModule(ModuleId moduleId, IMaybe<ModuleVersion> version, ApplicationPackageId packageId);
}
