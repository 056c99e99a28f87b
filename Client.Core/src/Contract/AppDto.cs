/*
 * Immutable record describing one app version, its display data, flags and components.
 */
namespace Client.Core.Contract;

/// <summary>
/// Value equality compares the list members by reference, not by their contents.
/// </summary>
public record AppDto(
    Guid AppId,
    Guid VersionId,
    bool? IsInbox,
    bool? HasErrors,
    string? VersionNumber,
    bool? ShowInClients,
    string? Title,
    string? Description,
    string? Icon,
    string? Color,
    bool? HasSuitcase,
    string? Architecture,
    IReadOnlyList<ComponentDto>? ComponentVersions,
    string? ETag,
    IReadOnlyList<ExtensionProperty>? ExtensionProperties);
