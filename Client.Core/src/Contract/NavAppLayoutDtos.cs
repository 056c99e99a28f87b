/*
 * Describes a step's layout as element records in read-only lists; element records and item
 * templates refer to each other, so templates can nest.
 */
using System.Collections.Generic;

namespace Client.Core.Contract;

public record NavAppStepConfigurationDto(
    string Type,
    string RootLayoutId,
    IReadOnlyList<NavAppLayoutElementExpressionsDto> LayoutElementExpressions
);

/// <summary>
/// Only Id and Type are required; every other member defaults to null.
/// </summary>
public record NavAppLayoutElementExpressionsDto(
    string Id,
    string Type,
    IReadOnlyList<string>? ChildIds = null,
    string? Expression = null,
    string? SourceExpression = null,
    string? ItemExpression = null,
    string? ItemVariableName = null,
    NavAppItemTemplateDto? ItemTemplate = null
);

public record NavAppItemTemplateDto(
    string RootLayoutId,
    IReadOnlyList<NavAppLayoutElementExpressionsDto>? LayoutElementExpressions = null
);
