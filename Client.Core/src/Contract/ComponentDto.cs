/*
 * Names one component version inside an app's ComponentVersions list.
 */
namespace Client.Core.Contract;

public record ComponentDto(
    Guid ComponentId,
    string? Title,
    Guid VersionId);
