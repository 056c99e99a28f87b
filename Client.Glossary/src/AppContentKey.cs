namespace Client.Glossary;

/// <summary>
/// Names the stored content of an app version; the app's counterpart of <see cref="LibraryItemContentKey"/>.
/// </summary>
public readonly record struct AppContentKey(
    string CacheKey,
    AppVersion Version
)
{
    /// <summary>
    /// The library item key with the same cache key and version GUID.
    /// </summary>
    public T To<T>() where T : struct => (T)(object)new LibraryItemContentKey(CacheKey, Version.To<LibraryItemVersion>());

    public override string ToString() => CacheKey;
}
