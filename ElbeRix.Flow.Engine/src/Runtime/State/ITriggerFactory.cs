using ElbeRix.Flow.Engine.Model.Triggers;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.State;

/// <summary>
/// Starts the client's side of a trigger, which hands on each data it gets until disposed.
/// </summary>
public interface ITriggerFactory
{
    IDisposable Start(Trigger trigger, Func<Value, ValueTask> onData);
}
