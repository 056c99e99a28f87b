namespace ElbeRix.Framework;

/// <summary>
/// A resource, such as preloaded data, is past its expiry. IsIgnorable tells that the caller may
/// still use it.
/// </summary>
public class ResourceExpiredException(bool isIgnorable, string message) : Exception(message)
{
    public bool IsIgnorable { get; } = isIgnorable;
}
