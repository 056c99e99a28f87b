using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Contract;

internal static class DtoParser
{
    /// <summary>
    /// Throws FormatException when AppPackageId is not a valid Guid; a null Color becomes an empty
    /// string.
    /// </summary>
    public static AppPackage ToApplication(this AppPackageDto dto)
    {
        return new AppPackage(
        id: new ApplicationPackageId(Guid.Parse(dto.AppPackageId)),
        title: dto.Title,
        icon: dto.Icon,
        color: dto.Color ?? string.Empty, 
        apps: dto.AppVersions.Select(App).ToImmutableList()
    );
    }

    /// <summary>
    /// The content key prefers the storage-safe ETag and falls back to the short form of the
    /// version id. Missing flags default to false, except ShowInClients, which defaults to true.
    /// Absent component versions give an empty map, while duplicate component ids make ToDictionary
    /// throw.
    /// </summary>
    private static App App(this AppDto dto) =>
        new(
            appId: new AppId(dto.AppId),
            appVersion: new AppVersion(dto.VersionId),
            contentKey: new AppContentKey(dto.ETag?.ToSafeStorageKey() ?? dto.VersionId.ToShortGuid(), new AppVersion(dto.VersionId)),
            isInbox: dto.IsInbox ?? false,
            hasErrors: dto.HasErrors ?? false,
            versionNumber: dto.VersionNumber,
            showInClients: dto.ShowInClients ?? true,
            title: dto.Title,
            description: dto.Description,
            icon: dto.Icon,
            color: dto.Color ?? string.Empty,
            hasSuitcase: dto.HasSuitcase ?? false,
            components: (IReadOnlyDictionary<AppId, AppVersion>?)dto.ComponentVersions?.ToDictionary(c => new AppId(c.ComponentId), c => new AppVersion(c.VersionId))
                ?? ImmutableDictionary<AppId, AppVersion>.Empty,
            architecture: ParseDtoArchitecture(dto.Architecture)
        );

    /// <summary>
    /// Only "navigational" in any letter case selects Navigational; null or any other value gives
    /// Default.
    /// </summary>
    private static AppArchitectureType ParseDtoArchitecture(string? architecture)
    {
        return architecture?.Equals("navigational", StringComparison.InvariantCultureIgnoreCase) == true
            ? AppArchitectureType.Navigational
            : AppArchitectureType.Default;
    }

    public static Blob ToBlob(this BlobDto dto) =>
        new((TreasureId)dto.BlobId, dto.ExpirationDate);
}
