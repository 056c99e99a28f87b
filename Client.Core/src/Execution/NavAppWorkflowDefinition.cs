using System.Collections.Generic;
using Engine.Scripting2;

namespace Client.Core.Execution;

/// <summary>
/// Container layout element that holds child elements.
/// </summary>
public record NavAppContainerElement(
    NavAppElementId Id,
    FlowExpression Expression,
    IReadOnlyList<NavAppElement> Elements) : NavAppElement(Id, Expression);

/// <summary>
/// A single element in a layout.
/// </summary>
public abstract record NavAppElement(NavAppElementId Id, FlowExpression Expression);

/// <summary>
/// Data-driven repeater layout element.
/// Iterates over items from a source expression and renders the item template for each.
/// </summary>
/// <param name="Id">Unique identifier for this element.</param>
/// <param name="Expression">Expression deciding if this repeater is visible.</param>
/// <param name="SourceExpression">Expression producing an array of items to repeat over.</param>
/// <param name="ItemExpression">Expression transform applied to each item (item → state).</param>
/// <param name="ItemVariableName">Name of the state variable holding the current item.</param>
/// <param name="ItemTemplate">Element tree rendered for every item.</param>
public record NavAppRepeaterElement(
    NavAppElementId Id,
    FlowExpression Expression,
    FlowExpression SourceExpression,
    FlowExpression ItemExpression,
    string ItemVariableName,
    NavAppElement ItemTemplate) : NavAppElement(Id, Expression);

/// <summary>
/// A rectangle element.
/// </summary>
public record NavAppRectangleElement(
    NavAppElementId Id,
    FlowExpression Expression) : NavAppElement(Id, Expression);

/// <summary>
/// A toggle button element.
/// </summary>
public record NavAppToggleElement(
    NavAppElementId Id,
    FlowExpression Expression) : NavAppElement(Id, Expression);
