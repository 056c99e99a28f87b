/*
 * Deserializes a NavApp workflow from JSON and turns each step's flat list of layout element DTOs
 * into a tree of NavAppElement records. Read deserializes through the source-generated
 * ClientCoreJsonContext. ParseDto maps each step. BuildElementDefinitionTree indexes the element
 * DTOs by Id and builds recursively from the root id, dispatching on each DTO's Type string. A
 * repeater calls BuildElementDefinitionTree again for its item template. Unknown types, unknown
 * ids and incomplete repeaters produce null, which a flex layout drops from its children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Client.Glossary;
using Client.Core.Contract;

namespace Client.Core.Execution;

/// <summary>
/// Reads a NavApp workflow from a JSON stream using the server DTO format.
/// Constructs element trees and embeds the element type directly in each step configuration.
/// </summary>
public class NavAppWorkflowStreamReader : INavAppWorkflowStreamReader
{
    public async ValueTask<NavAppWorkflow> Read(Stream jsonStream, CancellationToken cancellationToken)
    {
        var dto = await System.Text.Json.JsonSerializer.DeserializeAsync<NavAppDto>(
            jsonStream, ClientCoreJsonContext.Default.NavAppDto, cancellationToken);

        return ParseDto(dto);
    }

    /// <summary>
    /// A null DTO, as from a JSON literal null, yields an empty workflow with an empty root step id
    /// instead of throwing.
    /// </summary>
    private static NavAppWorkflow ParseDto(NavAppDto? dto)
    {
        if (dto is null)
            return new NavAppWorkflow(new NavAppElementId(string.Empty), Array.Empty<NavAppStep>());

        var result = new NavAppWorkflow(new NavAppElementId(dto.RootStepId),
            dto.Steps.Select(s => new NavAppStep(new NavAppElementId(s.Id),
                new NavAppStepConfiguration(s.Configuration.Type,
                    BuildElementDefinitionTree(s.Configuration.LayoutElementExpressions,
                        s.Configuration.RootLayoutId)))).ToList());
        return result;
    }

    /// <summary>
    /// Builds the root <see cref="NavAppElement"/> from a flat list of element DTOs.
    /// </summary>
    private static NavAppElement BuildElementDefinitionTree(
        IReadOnlyList<NavAppLayoutElementExpressionsDto> elementDtos,
        string rootStepId)
    {
        // Entries with a blank Id are skipped; two entries with the same Id make ToDictionary
        // throw.
        var expressionDtosById = elementDtos
            .Where(x => !string.IsNullOrWhiteSpace(x.Id))
            .ToDictionary(x => x.Id, x => x);
      
        // If the root id is absent or its type unsupported, a childless "missingRoot" container
        // with a "{}" expression stands in, so every step configuration gets a non-null root.
        return BuildElement(rootStepId) ?? new NavAppContainerElement(new NavAppElementId("missingRoot"), NavAppExpression.Parse("{}"), Array.Empty<NavAppElement>());
        
        NavAppElement? BuildElement(string id)
        {
            // Ids referenced by a parent but missing from this list resolve to null.
            if (!expressionDtosById.TryGetValue(id, out var dto)) return null;

            NavAppElement? result = dto.Type switch
            {
                "flexLayout" => BuildFlexLayout(dto),
                "rectangle" => BuildRectangle(dto),
                "repeater" => BuildRepeater(dto),
                "toggle" => BuildToggle(dto),
                _ => null
            };
            
            return result;
        }

        NavAppContainerElement BuildFlexLayout(NavAppLayoutElementExpressionsDto dto)
        {
            // Null ChildIds means no children; OfType removes children that built to null while
            // keeping the order of the rest.
            var children = (dto.ChildIds ?? Array.Empty<string>())
                .Select(BuildElement)
                .OfType<NavAppElement>()
                .ToList();
            return new NavAppContainerElement(new NavAppElementId(dto.Id), NavAppExpression.Parse(dto.Expression ?? "{}"), children);
        }
    }

    private static NavAppRectangleElement BuildRectangle(NavAppLayoutElementExpressionsDto dto) =>
        new(new NavAppElementId(dto.Id), NavAppExpression.Parse(dto.Expression ?? "{}"));

    private static NavAppToggleElement BuildToggle(NavAppLayoutElementExpressionsDto dto) =>
        new(new NavAppElementId(dto.Id), NavAppExpression.Parse(dto.Expression ?? "{}"));

    private static NavAppRepeaterElement? BuildRepeater(NavAppLayoutElementExpressionsDto dto)
    {
        // Any of the four repeater fields missing makes the whole repeater null, which callers
        // treat like an unknown type.
        if (dto.ItemTemplate is null || dto.SourceExpression is null ||
            dto.ItemExpression is null || dto.ItemVariableName is null)
            return null;

        // The template gets its own id lookup, so its ids never resolve against the enclosing
        // step's elements.
        var itemDefinition = BuildElementDefinitionTree(
            dto.ItemTemplate.LayoutElementExpressions ?? Array.Empty<NavAppLayoutElementExpressionsDto>(),
            dto.ItemTemplate.RootLayoutId);
        // Only the template's root is checked here.
        if (itemDefinition is NavAppRepeaterElement) return null; // no nested repeaters in template
        return new NavAppRepeaterElement(
            new NavAppElementId(dto.Id),
            NavAppExpression.Parse(dto.Expression ?? "{}"),
            NavAppExpression.Parse(dto.SourceExpression),
            NavAppExpression.ItemTransform(dto.ItemExpression, dto.ItemVariableName),
            dto.ItemVariableName,
            itemDefinition);
    }
}
