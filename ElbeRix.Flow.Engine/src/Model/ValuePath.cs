using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A member path such as <c>order.id</c> into nested records.
/// </summary>
public sealed record ValuePath(string Path)
{
    public IMaybe<Value> TryResolveValue(Value value)
    {
        foreach (var name in Path.Split('.'))
        {
            if (!value.IsRecord(out var fields) || !fields.TryGetValue(name, out value!))
                return Actually.No<Value>();
        }
        return Actually.Yes(value);
    }
}
