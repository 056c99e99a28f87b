using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// What the client tells every execution about itself.
/// </summary>
public interface IClientContext
{
    string LanguageCode { get; }
    IPackingKit Writer { get; }
    ClientType ClientType { get; }
}
