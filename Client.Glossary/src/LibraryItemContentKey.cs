/*
 * Pairs a cache key with a version; ToString yields only CacheKey, though equality compares both.
 */
namespace Client.Glossary;

public readonly record struct LibraryItemContentKey(
    string CacheKey,
    LibraryItemVersion Version
)
{
    public override string ToString() => CacheKey;
}
