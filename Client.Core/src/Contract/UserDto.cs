/*
 * A user described only by its list of organizations.
 */
namespace Client.Core.Contract;

public record UserDto(
    List<OrganizationDto> Organizations
);
