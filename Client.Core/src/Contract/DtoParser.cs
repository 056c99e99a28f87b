/*
 * Converts contract DTOs into core model types through extension methods. A package DTO becomes an
 * AppPackage, and each of its app version DTOs is mapped by App, which fills absent optional
 * fields with defaults and derives a content key and an architecture. Blob DTOs map to Blob.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Contract;

internal static class DtoParser
{
    public static AppPackage ToApplication(this AppPackageDto dto)
    {
        return new AppPackage(
        Id: new ApplicationPackageId(Guid.Parse(dto.AppPackageId)),
        Title: dto.Title,
        Icon: dto.Icon,
        Color: dto.Color ?? string.Empty, 
        AppVersions: dto.AppVersions.Select(App).ToImmutableList()
    );
    }

    /// <summary>
    /// The content key comes from the ETag passed through ToSafeStorageKey, or from the version
    /// id's ToShortGuid when there is no ETag. Missing flags default to false, except
    /// ShowInClients, which defaults to true. Absent component versions give an empty dictionary.
    /// </summary>
    private static App App(this AppDto dto) =>
        new(
            AppId: new AppId(dto.AppId),
            VersionId: new AppVersion(dto.VersionId),
            ContentKey: new AppContentKey(dto.ETag?.ToSafeStorageKey() ?? dto.VersionId.ToShortGuid(), new AppVersion(dto.VersionId)),
            IsInbox: dto.IsInbox ?? false,
            HasErrors: dto.HasErrors ?? false,
            VersionNumber: dto.VersionNumber,
            ShowInClients: dto.ShowInClients ?? true,
            Title: dto.Title,
            Description: dto.Description,
            Icon: dto.Icon,
            Color: dto.Color ?? string.Empty,
            HasPreload: dto.HasSuitcase ?? false,
            ComponentVersions: (IReadOnlyDictionary<AppId, AppVersion>?)dto.ComponentVersions?.ToDictionary(c => new AppId(c.ComponentId), c => new AppVersion(c.VersionId))
                ?? ImmutableDictionary<AppId, AppVersion>.Empty,
            Architecture: ParseDtoArchitecture(dto.Architecture)
        );

    /// <summary>
    /// Only "navigational", in any letter case, yields Navigational; null or any other text, such
    /// as "nav", gives Sequential.
    /// </summary>
    private static AppArchitectureType ParseDtoArchitecture(string? architecture)
    {
        return architecture?.Equals("navigational", StringComparison.InvariantCultureIgnoreCase) == true
            ? AppArchitectureType.Navigational
            : AppArchitectureType.Sequential;
    }

    /// <summary>
    /// The blob id is cast to TreasureId, and the expiration date is passed through unchanged.
    /// </summary>
    public static Blob ToBlob(this BlobDto dto) =>
        new((TreasureId)dto.BlobId, dto.ExpirationDate);
}
