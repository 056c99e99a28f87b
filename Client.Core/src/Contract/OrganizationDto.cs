/*
 * Holds an organization's id, name and environments in one record.
 */
using System.Collections.Generic;
using Client.Glossary;

namespace Client.Core.Contract;

public record OrganizationDto(
    OrganizationId Id,
    string Name,
    IReadOnlyCollection<EnvironmentDto> Environments
);
