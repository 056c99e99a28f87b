/*
 * The languages available to one organization, each given by a code and a name.
 */
namespace Client.Core.Contract;

public record LanguageDto(String Code,
                          string Name);

public record LanguageResponseDto(Guid OrganizationId,
                                  List<LanguageDto> Languages);
