/*
 * Pairs a response's data items with its errors, generic over item type.
 */
using System.Collections.Generic;

namespace Client.Core.Contract;

public record ResponseContainerDto<TData>(
    IReadOnlyCollection<TData> Data,
    IReadOnlyCollection<ErrorDto> Errors
);
