/*
 * A navigation flow: a list of steps plus the id of the root step.
 */
namespace Client.Core.Contract;

public record NavAppDto(string RootStepId,
                        IReadOnlyList<NavAppStepDto> Steps);

public record NavAppStepDto(string Id,
                            NavAppStepConfigurationDto Configuration);
