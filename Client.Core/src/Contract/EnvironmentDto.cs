/*
 * Immutable environment record; Order defaults to zero when not supplied.
 */
using Client.Glossary;

namespace Client.Core.Contract;

public record EnvironmentDto(
    EnvironmentId Id,
    string Name,
    EnvironmentType Type,
    int Order = 0);
