/*
 * A module described by three plain strings: name, source and type.
 */
namespace Client.Core.Contract;

public record ModuleDto(string Name,
                        string Source,
                        string Type);
