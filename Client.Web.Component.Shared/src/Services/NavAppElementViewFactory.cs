/*
 * Builds the view tree for an element instance by recursing through its children. Each element
 * gives a list of views rather than a single one: ordinary elements give one view, a repeater
 * gives its children's views flattened into the parent's list, and unknown element types give
 * none, so they drop out of the tree. The whole tree is built up front, and one context is passed
 * down to every view.
 */
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace Client.Web.Component.Shared.Services;

public class NavAppElementViewFactory
{
    /// <summary>
    /// For example, a container holding a rectangle and a repeater with two toggles gets three
    /// child views: the rectangle and both toggles.
    /// </summary>
    public IReadOnlyList<NavAppElementView> CreateViews(
        IElementInstance element,
        NavAppViewContext context)
    {
        return element switch
        {
            ContainerElementInstance container =>
                new[] { CreateContainerView(container, context) },
            ScrollableContainerElementInstance scrollable =>
                new[] { CreateScrollableContainerView(scrollable, context) },
            RectangleElementInstance rectangle =>
                new[] { new RectangleElementView(rectangle) },
            ToggleElementInstance toggle =>
                new[] { new ToggleElementView(toggle, context) },
            RepeaterElementInstance repeater =>
                CreateRepeaterViews(repeater, context),
            _ => Array.Empty<NavAppElementView>()
        };
    }

    private ContainerElementView CreateContainerView(
        ContainerElementInstance container,
        NavAppViewContext context)
    {
        var children = container.Children
            .SelectMany(child => CreateViews(child, context))
            .ToArray();

        return new ContainerElementView(container, children);
    }

    private ScrollableContainerElementView CreateScrollableContainerView(
        ScrollableContainerElementInstance scrollable,
        NavAppViewContext context)
    {
        var children = scrollable.Children
            .SelectMany(child => CreateViews(child, context))
            .ToArray();

        return new ScrollableContainerElementView(scrollable, children);
    }

    private IReadOnlyList<NavAppElementView> CreateRepeaterViews(
        RepeaterElementInstance repeater,
        NavAppViewContext context)
    {
        // A repeater adds no element of its own, so its children end up positioned directly inside
        // the enclosing container.
        return repeater.Children
            .SelectMany(child => CreateViews(child, context))
            .ToList();
    }
}
