/*
 * Groups several app versions under one package with a shared title, icon and color.
 */
namespace Client.Core.Contract;

public record AppPackageDto(
    string? AppPackageId,
    string? Title,
    string? Icon,
    string? Color,
    IReadOnlyList<AppDto>? AppVersions);
