using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// The device storage scripts keep texts in, for the current environment and user.
/// </summary>
public interface IFlowScriptLocalStorageProvider
{
    ILocalStorage CreateFlowScriptLocalStorage();
    ValueTask Clear();
}
