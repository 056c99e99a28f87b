/*
 * Describes a step's UI as a tree of elements, each carrying an identifier and a flow expression.
 * Nesting comes only through containers, which hold a list of children, and repeaters, which hold
 * one item template.
 */
using System.Collections.Immutable;

namespace Client.Core.Execution;

public record NavAppStepConfiguration(
	string Type,
	NavAppElement RootElement);

public abstract record NavAppElement(
	Client.Glossary.NavAppElementId Id,
	Engine.Scripting2.FlowExpression Expression);

public record NavAppContainerElement(
	Client.Glossary.NavAppElementId Id,
	Engine.Scripting2.FlowExpression Expression,
	IReadOnlyList<NavAppElement> Children)
	: NavAppElement(Id, Expression);

public record NavAppRectangleElement(
	Client.Glossary.NavAppElementId Id,
	Engine.Scripting2.FlowExpression Expression)
	: NavAppElement(Id, Expression);

public record NavAppToggleElement(
	Client.Glossary.NavAppElementId Id,
	Engine.Scripting2.FlowExpression Expression)
	: NavAppElement(Id, Expression);

/// <summary>
/// Holds a single ItemTemplate rather than a list, alongside the source expression, the item
/// transform expression and the item variable name.
/// </summary>
public record NavAppRepeaterElement(
	Client.Glossary.NavAppElementId Id,
	Engine.Scripting2.FlowExpression Expression,
	Engine.Scripting2.FlowExpression SourceExpression,
	Engine.Scripting2.FlowExpression ItemTransform,
	string ItemVariableName,
	NavAppElement ItemTemplate)
	: NavAppElement(Id, Expression);
