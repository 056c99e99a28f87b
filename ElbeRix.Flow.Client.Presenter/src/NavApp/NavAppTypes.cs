using System.Drawing;
using Client.Glossary;
using Client.Shared.FlexboxEngine;

namespace ElbeRix.Flow.Client.Presenter.NavApp;

public record NavAppExecutionStartParameters(AppVersionReference AppVersionReference, ApplicationPackageId ApplicationPackageId);

/// <summary>
/// The size the navigable app is laid out in.
/// </summary>
public readonly record struct NavAppViewport(float Width, float Height);

/// <summary>
/// What the user did to one element of the app.
/// </summary>
public abstract record NavAppInteraction(NavAppElementId ElementId)
{
    /// <summary>
    /// The user switched a toggle on or off.
    /// </summary>
    public sealed record ToggleChanged(NavAppElementId ElementId, bool Value) : NavAppInteraction(ElementId);
}

/// <summary>
/// One laid-out element of a navigable app.
/// </summary>
public interface IElementInstance
{
    NavAppElementId Id { get; }
    Layout Layout { get; }

    /// <summary>
    /// This element with the element of the same id as the new subtree replaced by it.
    /// </summary>
    IElementInstance Replace(ScrollableContainerElementInstance newSubtree);
}

/// <summary>
/// Where an element stands in the app, in pixels, and the width of its border.
/// </summary>
public record Layout(float X, float Y, float Width, float Height, FlexEdgeSizes Border);

public enum ScrollAxis
{
    Horizontal,
    Vertical
}

/// <summary>
/// A scrollable container with the children laid out so far, scrolling along one axis over
/// content of ContentSize.
/// </summary>
public record ScrollableContainerElementInstance(NavAppElementId Id, Layout Layout, ScrollAxis ScrollAxis, SizeF ContentSize, IReadOnlyList<IElementInstance> Children) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) =>
        newSubtree.Id == Id ? newSubtree : this with { Children = [.. Children.Select(c => c.Replace(newSubtree))] };
}

public record ContainerElementInstance(NavAppElementId Id, Layout Layout, IReadOnlyList<IElementInstance> Children) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) =>
        this with { Children = [.. Children.Select(c => c.Replace(newSubtree))] };
}

/// <summary>
/// The elements a repeater made, one set per item of its list.
/// </summary>
public record RepeaterElementInstance(NavAppElementId Id, Layout Layout, IReadOnlyList<IElementInstance> Children) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) =>
        this with { Children = [.. Children.Select(c => c.Replace(newSubtree))] };
}

public record RectangleElementInstance(NavAppElementId Id, Layout Layout, Color Color) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) => this;
}

public record ToggleElementInstance(NavAppElementId Id, Layout Layout, bool Value) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) => this;
}

/// <summary>
/// One change to the laid-out tree after a scrollable container grew.
/// </summary>
public record LayoutMutation(NavAppElementId ElementId, float X, float Y, float Width, float Height);
