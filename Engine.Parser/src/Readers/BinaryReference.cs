/*
 * Pairs a reference string with an optional expiry; valid when non-empty.
 */
using System;

#nullable enable

namespace Engine.Parser.Readers;

public record BinaryReference(
    string Reference,
    DateTimeOffset? ExpiresAt = null)
{
    public bool IsValid => !string.IsNullOrEmpty(Reference);
}
