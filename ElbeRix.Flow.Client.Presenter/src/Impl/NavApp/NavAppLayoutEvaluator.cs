using System.Drawing;
using Client.Core.Execution;
using Client.Glossary;
using Client.Shared.FlexboxEngine;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

/// <summary>
/// What the user has done in a nav app so far: the values given to its elements (a toggle's, by the
/// element's id) and how many pages of repeated items each scrollable container shows.
/// </summary>
public sealed record NavAppState(IReadOnlyDictionary<string, Value> Values, IReadOnlyDictionary<NavAppElementId, int> Pages);

/// <summary>
/// A laid-out step: its root element and the scrollable containers that hold items not laid out yet.
/// </summary>
public sealed record NavAppLayout(IElementInstance Root, IReadOnlySet<NavAppElementId> ExtensibleContainers);

/// <summary>
/// Lays out a step of a nav app: each element's expression gives a record of its properties (read with
/// the values given so far as <c>state</c>, and inside a repeater its item under the item's variable);
/// from them the flex nodes are built, the flex engine places them in the viewport, and the laid-out
/// elements come back with their places relative to their parent.
/// Properties: <c>visible</c> (false leaves the element out), <c>direction</c> (<c>row</c>, <c>column</c>,
/// <c>row-reverse</c>, <c>column-reverse</c>), <c>gap</c>, <c>padding</c>, <c>margin</c>, <c>border</c>,
/// <c>width</c>, <c>height</c>, <c>grow</c>; a container's <c>scroll</c> (<c>vertical</c> or
/// <c>horizontal</c>) makes it scrollable; a rectangle's <c>color</c> (<c>#RRGGBB</c>); a toggle's
/// <c>value</c>, until the user switches it. A toggle has the size the measurer gives.
/// Elements a repeater makes get ids of the form <c>repeater/index/element</c>. A repeater inside a
/// scrollable container lays out <see cref="PageSize"/> items per page the container shows.
/// </summary>
public sealed class NavAppLayoutEvaluator(IFlexLayoutEngine flexLayoutEngine, INavAppComponentMeasurer componentMeasurer)
{
    public const int PageSize = 20;
    private const string StateVariable = "state";

    public async Task<NavAppLayout> Evaluate(NavAppElement root, NavAppState state, NavAppViewport viewport)
    {
        var evaluation = new Evaluation(state, componentMeasurer);
        var variables = new Dictionary<string, Value> { [StateVariable] = ValueFactory.Instance.Record(state.Values) };
        var draft = await evaluation.Draft(root, new Scope(variables, string.Empty, null))
                    ?? new Draft(FlexNode.Container(FlexStyleDefaults.Default), (layout, _, _) => new ContainerElementInstance(root.Id, layout, []), []);
        var result = flexLayoutEngine.CalculateLayout(draft.Node, viewport.Width, viewport.Height);
        return new NavAppLayout(draft.Place(result), evaluation.Extensible);
    }

    private sealed record Scope(IReadOnlyDictionary<string, Value> Variables, string IdPrefix, NavAppElementId? Scrollable)
    {
        public Scope With(string variable, Value value) =>
            this with { Variables = new Dictionary<string, Value>(Variables) { [variable] = value } };

        public ValueTask<Value> Evaluate(FlowExpression expression) =>
            expression.Evaluate(new DictionaryEnvironment<Value>(Variables), [], new RuntimeOptions());
    }

    /// <summary>
    /// An element made into its flex node, waiting for the engine's result to become the laid-out element. A
    /// repeater's items are drawn in the repeater's parent, so they are placed in the parent's frame.
    /// </summary>
    private sealed record Draft(
        FlexNode Node,
        Func<Layout, FlexLayoutResult, IReadOnlyList<IElementInstance>, IElementInstance> Create,
        IReadOnlyList<Draft> Children,
        bool ItemsInParent = false)
    {
        public IElementInstance Place(FlexLayoutResult result, float x = 0, float y = 0)
        {
            var layout = new Layout(x + result.X, y + result.Y, result.Width, result.Height, result.Border);
            return Create(layout, result,
                [.. Children.Zip(result.Children, (child, childResult) => ItemsInParent ? child.Place(childResult, layout.X, layout.Y) : child.Place(childResult))]);
        }
    }

    private sealed class Evaluation(NavAppState state, INavAppComponentMeasurer componentMeasurer)
    {
        public HashSet<NavAppElementId> Extensible { get; } = [];

        public async Task<Draft?> Draft(NavAppElement element, Scope scope)
        {
            var id = new NavAppElementId(scope.IdPrefix + element.Id.Value);
            var properties = await Properties.Of(element.Expression, scope);
            if (properties.Boolean("visible") == false)
                return null;
            var style = properties.Style();
            switch (element)
            {
                case NavAppContainerElement container when properties.Scroll() is { } axis:
                {
                    var children = await Drafts(container.Children, scope with { Scrollable = id });
                    return new Draft(Node(style with { Overflow = FlexOverflow.Scroll }, children),
                        (layout, result, placed) => new ScrollableContainerElementInstance(id, layout, axis, ContentSize(layout, result, placed), placed), children);
                }
                case NavAppContainerElement container:
                {
                    var children = await Drafts(container.Children, scope);
                    return new Draft(Node(style, children), (layout, _, placed) => new ContainerElementInstance(id, layout, placed), children);
                }
                case NavAppRepeaterElement repeater:
                {
                    var children = await Items(repeater, id, scope);
                    return new Draft(Node(style, children), (layout, _, placed) => new RepeaterElementInstance(id, layout, placed), children, ItemsInParent: true);
                }
                case NavAppRectangleElement:
                    return new Draft(FlexNode.Container(style), (layout, _, _) => new RectangleElementInstance(id, layout, properties.Color()), []);
                case NavAppToggleElement:
                {
                    var size = componentMeasurer.Measure(NavAppComponentType.NavAppToggle);
                    var value = state.Values.TryGetValue(id, out var given) ? given : properties.Value("value");
                    return new Draft(FlexNode.Leaf(style, (_, _, _, _) => new FlexSize(size.Width, size.Height)),
                        (layout, _, _) => new ToggleElementInstance(id, layout, value.IsBoolean(out var on) && on), []);
                }
                default:
                    return null;
            }
        }

        private async Task<IReadOnlyList<Draft>> Drafts(IEnumerable<NavAppElement> elements, Scope scope)
        {
            var drafts = new List<Draft>();
            foreach (var element in elements)
                if (await Draft(element, scope) is { } draft)
                    drafts.Add(draft);
            return drafts;
        }

        /// <summary>
        /// The template once per item: the item, made by the item transform, under the item's variable.
        /// </summary>
        private async Task<IReadOnlyList<Draft>> Items(NavAppRepeaterElement repeater, NavAppElementId id, Scope scope)
        {
            if (!(await scope.Evaluate(repeater.SourceExpression)).IsMaterializedSequence(out var items))
                throw new InvalidOperationException($"The repeater '{id}' repeats no sequence");
            var shown = items.Count;
            if (scope.Scrollable is { } scrollable)
            {
                shown = Math.Min(items.Count, PageSize * state.Pages.GetValueOrDefault(scrollable, 1));
                if (shown < items.Count)
                    Extensible.Add(scrollable);
            }
            var drafts = new List<Draft>();
            for (var index = 0; index < shown; index++)
            {
                var item = await scope.With(repeater.ItemVariableName, items[index]).Evaluate(repeater.ItemTransform);
                var itemScope = scope.With(repeater.ItemVariableName, item) with { IdPrefix = $"{id}/{index}/" };
                if (await Draft(repeater.ItemTemplate, itemScope) is { } draft)
                    drafts.Add(draft);
            }
            return drafts;
        }

        private static FlexNode Node(FlexStyle style, IReadOnlyList<Draft> children) => new(style, [.. children.Select(child => child.Node)]);

        /// <summary>
        /// The extent of the children, to the far side of the container's padding and border, at least the container's own size.
        /// </summary>
        private static SizeF ContentSize(Layout layout, FlexLayoutResult result, IReadOnlyList<IElementInstance> children) => new(
            Math.Max(layout.Width, children.Select(child => child.Layout.X + child.Layout.Width).DefaultIfEmpty(0).Max() + result.Padding.Right + result.Border.Right),
            Math.Max(layout.Height, children.Select(child => child.Layout.Y + child.Layout.Height).DefaultIfEmpty(0).Max() + result.Padding.Bottom + result.Border.Bottom));
    }

    /// <summary>
    /// The record an element's expression gives (an expression giving no record gives no properties).
    /// </summary>
    private sealed record Properties(IReadOnlyDictionary<string, Value> Fields)
    {
        public static async Task<Properties> Of(FlowExpression expression, Scope scope) =>
            new((await scope.Evaluate(expression)).IsRecord(out var fields) ? fields : new Dictionary<string, Value>());

        public Value Value(string name) => Fields.GetValueOrDefault(name) ?? ValueFactory.Instance.Null();

        public bool? Boolean(string name) => Value(name).IsBoolean(out var boolean) ? boolean : null;

        private float? Number(string name) => Value(name).IsNumber(out var number) ? (float)number : null;

        private string? Text(string name) => Value(name).IsText(out var text) ? text : null;

        public FlexStyle Style() => FlexStyleDefaults.Default with
        {
            FlexDirection = Text("direction") switch
            {
                "column" => FlexDirection.Column,
                "column-reverse" => FlexDirection.ColumnReverse,
                "row-reverse" => FlexDirection.RowReverse,
                _ => FlexDirection.Row,
            },
            Gap = FlexGap.Uniform(FlexValue.Point(Number("gap") ?? 0)),
            Padding = Edges("padding"),
            Margin = Edges("margin"),
            Border = Edges("border"),
            Width = Number("width") is { } width ? FlexValue.Point(width) : FlexValue.Auto,
            Height = Number("height") is { } height ? FlexValue.Point(height) : FlexValue.Auto,
            FlexGrow = Number("grow") ?? 0,
        };

        public ScrollAxis? Scroll() => Text("scroll") switch
        {
            "vertical" => ScrollAxis.Vertical,
            "horizontal" => ScrollAxis.Horizontal,
            _ => null,
        };

        public Color Color() => Text("color") is { } text && ColorCode.Parse(text).TryGetValue(out var color)
            ? System.Drawing.Color.FromArgb(color.Red, color.Green, color.Blue)
            : System.Drawing.Color.Transparent;

        private FlexEdges Edges(string name) => Number(name) is { } size ? FlexEdges.Uniform(FlexValue.Point(size)) : FlexEdges.AllUndefined;
    }
}
