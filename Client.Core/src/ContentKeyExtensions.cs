/*
 * Builds content keys from version values by pairing each version's short-guid form with the
 * version itself.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public static class ContentKeyExtensions
{
    public static AppContentKey ToContentKey(this AppVersion version)
    {
        return new AppContentKey(version.Value.ToShortGuid(), version);
    }

    public static LibraryItemContentKey ToContentKey(this LibraryItemVersion version)
    {
        return new LibraryItemContentKey(version.Value.ToShortGuid(), version);
    }
    
    /// <summary>
    /// Module versions produce a library item key, the same kind as library item versions.
    /// </summary>
    public static LibraryItemContentKey ToContentKey(this ModuleVersion version)
    {
        return new LibraryItemContentKey(version.Value.ToShortGuid(), version);
    }
}
