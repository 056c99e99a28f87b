/*
 * Turns a tree of nav-app element instances into Blazor render fragments of absolutely positioned
 * HTML elements. Every concrete view holds the instance it draws, and container views also hold
 * their child views. Each Render call builds its markup from the instance's current data, and
 * containers nest their children's fragments inside their own div. The base class turns a layout
 * into the inline CSS that every view shares, and NavAppViewContext carries the callback through
 * which toggles report user input.
 */
using System.Drawing;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using MudBlazor.Utilities;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.Web.Component.Shared.Services;

/// <summary>
/// Shared by all views of one tree, so that every interactive element reports to the same handler.
/// </summary>
public sealed class NavAppViewContext
{
    /// <summary>
    /// Called with a NavAppInteraction each time the user changes an interactive element, such as
    /// flipping a toggle.
    /// </summary>
    public required Action<NavAppInteraction> Dispatch { get; init; }
}

public abstract class NavAppElementView
{
    public abstract RenderFragment Render();

    protected enum ElementOverflow
    {
        Hidden,
        Visible,
        ScrollHorizontal,
        ScrollVertical
    }

    /// <summary>
    /// Places the element at the layout's pixel coordinates. Because box-sizing is border-box, the
    /// border is drawn inside Width and Height rather than added to them.
    /// </summary>
    protected static string BuildElementStyle(
        Layout layout,
        string? fillColor = null,
        ElementOverflow overflow = ElementOverflow.Hidden)
    {
        // CSS gets one uniform border, so the widest of the four sides is used. For example, Left
        // 1, Right 3, Top 0 and Bottom 2 give "3px solid #808080", and all zeros give "none".
        var border = Math.Max(
            Math.Max(layout.Border.Left, layout.Border.Right),
            Math.Max(layout.Border.Top, layout.Border.Bottom));

        // Numbers are formatted with the invariant culture so that a value like 12.5 is written
        // "12.5px" and not "12,5px" under a culture that uses decimal commas.
        var styleBuilder = StyleBuilder.Empty()
            .AddStyle("position", "absolute")
            .AddStyle("left", string.Create(CultureInfo.InvariantCulture, $"{layout.X}px"))
            .AddStyle("top", string.Create(CultureInfo.InvariantCulture, $"{layout.Y}px"))
            .AddStyle("width", string.Create(CultureInfo.InvariantCulture, $"{layout.Width}px"))
            .AddStyle("height", string.Create(CultureInfo.InvariantCulture, $"{layout.Height}px"))
            .AddStyle("box-sizing", "border-box")
            .AddStyle("background-color", fillColor ?? "transparent")
            .AddStyle("border", border > 0 ? string.Create(CultureInfo.InvariantCulture, $"{border}px solid #808080") : "none");

        // The scroll modes let the content scroll along one axis and clip it on the other, while
        // Hidden clips both axes.
        if (overflow == ElementOverflow.Visible)
        {
            styleBuilder.AddStyle("overflow", "visible");
        }
        else if (overflow == ElementOverflow.ScrollHorizontal)
        {
            styleBuilder = styleBuilder
                .AddStyle("overflow-x", "auto")
                .AddStyle("overflow-y", "hidden");
        }
        else if (overflow == ElementOverflow.ScrollVertical)
        {
            styleBuilder = styleBuilder
                .AddStyle("overflow-x", "hidden")
                .AddStyle("overflow-y", "auto");
        }
        else
        {
            styleBuilder.AddStyle("overflow", "hidden");
        }

        return styleBuilder.Build();
    }

    /// <summary>
    /// A fully opaque colour becomes rgb(). Any other alpha is scaled to the range 0–1 with at most
    /// three decimals, so A=128 gives "rgba(r,g,b,0.502)" and A=0 gives "rgba(r,g,b,0)".
    /// </summary>
    protected static string ToCssColor(System.Drawing.Color color)
        => color.A >= byte.MaxValue
            ? $"rgb({color.R},{color.G},{color.B})"
            : $"rgba({color.R},{color.G},{color.B},{(color.A / 255.0).ToString("0.###", CultureInfo.InvariantCulture)})";
}

public sealed class ContainerElementView : NavAppElementView
{
    private readonly ContainerElementInstance _container;
    private readonly IReadOnlyList<NavAppElementView> _children;

    public ContainerElementView(
        ContainerElementInstance container,
        IReadOnlyList<NavAppElementView> children)
    {
        _container = container;
        _children = children;
    }

    /// <summary>
    /// Draws the container as a positioned div with no fill and places each child's fragment inside
    /// it, in list order.
    /// </summary>
    public override RenderFragment Render()
    {
        return builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", BuildElementStyle(_container.Layout));

            // Child fragments take the sequence numbers that follow the style attribute, which
            // uses 1.
            var sequence = 2;
            foreach (var child in _children)
            {
                builder.AddContent(sequence++, child.Render());
            }

            builder.CloseElement();
        };
    }
}

public sealed class RectangleElementView : NavAppElementView
{
    private readonly RectangleElementInstance _rectangle;

    public RectangleElementView(RectangleElementInstance rectangle)
    {
        _rectangle = rectangle;
    }

    public override RenderFragment Render()
    {
        return builder =>
        {
            // The rectangle is an empty div whose background carries the element's colour.
            var color = ToCssColor(_rectangle.Color);

            builder.OpenElement(0, "div");
            builder.AddAttribute(
                1,
                "style",
                BuildElementStyle(_rectangle.Layout, color));
            builder.CloseElement();
        };
    }
}

public sealed class ToggleElementView : NavAppElementView
{
    private readonly ToggleElementInstance _toggle;
    private readonly NavAppViewContext _context;

    public ToggleElementView(
        ToggleElementInstance toggle,
        NavAppViewContext context)
    {
        _toggle = toggle;
        _context = context;
    }

    public override RenderFragment Render()
    {
        return builder =>
        {
            // A toggle with zero or negative width or height renders no markup at all.
            if (_toggle.Layout.Width <= 0f || _toggle.Layout.Height <= 0f)
            {
                return;
            }
            // The checkbox sits inside a label, so a click anywhere on the styled track and thumb
            // also flips it.
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "navAppToggle");
            // Overflow is Visible so that toggle visuals larger than the layout box are not
            // clipped. The toggle size variables are appended after the layout style.
            builder.AddAttribute(
                2,
                "style",
                BuildElementStyle(_toggle.Layout, null, ElementOverflow.Visible) + ";" +
                NavAppToggleMetrics.CssVariables);

            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "class", "navAppToggleInput");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "checked", _toggle.Value);
            builder.AddAttribute(7, "role", "switch");
            // Reports the new state through the context, not by changing the instance. Any value
            // other than boolean true is sent as false.
            builder.AddAttribute(
                8,
                "onchange",
                EventCallback.Factory.Create<ChangeEventArgs>(
                    this,
                    args => _context.Dispatch?.Invoke(
                        new NavAppInteraction.ToggleChanged(
                            _toggle.Id,
                            args.Value is true))));
            // Tells the renderer that the change handler updates "checked", so the browser's own
            // checked state and the rendered value stay in step between renders.
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();

            // The track and thumb spans are purely visual and hidden from assistive technology,
            // which reads the switch role on the input instead.
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "navAppToggleTrack");
            builder.AddAttribute(11, "aria-hidden", "true");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "navAppToggleThumb");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        };
    }
}

public sealed class ScrollableContainerElementView : NavAppElementView
{
    private readonly ScrollableContainerElementInstance _scrollable;
    private readonly IReadOnlyList<NavAppElementView> _children;

    public ScrollableContainerElementView(
        ScrollableContainerElementInstance scrollable,
        IReadOnlyList<NavAppElementView> children)
    {
        _scrollable = scrollable;
        _children = children;
    }

    public override RenderFragment Render()
    {
        return builder =>
        {
            builder.OpenElement(0, "div");
            // Gives the scroll viewport an id derived from the element id, so that the element can
            // be found in the DOM by that id.
            builder.AddAttribute(1, "id", ScrollContainerDomId(_scrollable.Id));

            // Only Horizontal gives horizontal scrolling; every other axis value scrolls
            // vertically.
            var overflow = _scrollable.ScrollAxis == ScrollAxis.Horizontal
                ? ElementOverflow.ScrollHorizontal
                : ElementOverflow.ScrollVertical;

            builder.AddAttribute(
                2,
                "style",
                BuildElementStyle(_scrollable.Layout, null, overflow));

            // The inner div takes the full content size, so the viewport's scroll range matches
            // ContentSize. Its relative positioning makes the children's absolute coordinates
            // count from the content origin rather than from the visible area.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", BuildScrollContentStyle(_scrollable.ContentSize));

            var sequence = 5;
            foreach (var child in _children)
            {
                builder.AddContent(sequence++, child.Render());
            }

            builder.CloseElement();
            builder.CloseElement();
        };
    }

    /// <summary>
    /// For example, the id "list1" gives "nc-navapp-scroll-list1".
    /// </summary>
    public static string ScrollContainerDomId(string scrollContainerId)
        => "nc-navapp-scroll-" + scrollContainerId;

    private static string BuildScrollContentStyle(SizeF contentSize)
        => string.Create(
            CultureInfo.InvariantCulture,
            $"position: relative; width: {contentSize.Width}px; height: {contentSize.Height}px;");
}

/// <summary>
/// Normative Metrik fuer die Toggle-Darstellung.
/// </summary>
internal static class NavAppToggleMetrics
{
    public const float Width = 40f;

    public const float Height = 20f;

    public static SizeF Size { get; } = new(Width, Height);

    /// <summary>
    /// Gives "--navAppToggleWidth:40px;--navAppToggleHeight:20px;", which is appended to each
    /// toggle's inline style.
    /// </summary>
    public static string CssVariables { get; } = string.Create(
        System.Globalization.CultureInfo.InvariantCulture,
        $"--navAppToggleWidth:{Width}px;--navAppToggleHeight:{Height}px;");
}
