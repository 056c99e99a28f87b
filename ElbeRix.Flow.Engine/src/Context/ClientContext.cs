using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// What the client tells every execution about itself; the language is the one shown at the time.
/// </summary>
public sealed class ClientContext(Func<string> getLanguageCode, IPackingKit writer, ClientType clientType) : IClientContext
{
    public string LanguageCode => getLanguageCode();
    public IPackingKit Writer => writer;
    public ClientType ClientType => clientType;
}
