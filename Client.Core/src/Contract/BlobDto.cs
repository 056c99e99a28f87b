/*
 * Identifies a stored blob by id, together with the time it expires.
 */
namespace Client.Core.Contract;

public record BlobDto(Guid BlobId,
    DateTimeOffset ExpirationDate);
