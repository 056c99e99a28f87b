using Client.Glossary;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// Supplies the script modules of an app in the versions its components pin.
/// </summary>
public interface IModuleVersionedSupplier
{
    ValueTask<IMaybe<FlowScriptModule>> GetModule(ModuleId moduleId);
    IMaybe<KeyValuePair<ModuleId, ModuleVersion>> GetModuleVersion(ModuleId moduleId);
}
