/*
 * Error records: an optional numeric code with a message, plus a collection wrapper.
 */
using System.Collections.Generic;

namespace Client.Core.Contract;

public record ErrorDto(int? Code, string Message);
public record ErrorsContainerDto(IReadOnlyCollection<ErrorDto> Errors);
