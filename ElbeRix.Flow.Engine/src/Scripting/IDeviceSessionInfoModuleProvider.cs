using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// The client's functions of the device modules, by "Module.function" name.
/// </summary>
public interface IDeviceSessionInfoModuleProvider
{
    Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name);
}
