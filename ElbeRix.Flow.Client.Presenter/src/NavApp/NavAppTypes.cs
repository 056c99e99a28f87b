using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.NavApp;

public record NavAppExecutionStartParameters(AppVersionReference AppVersionReference, ApplicationPackageId ApplicationPackageId);

/// <summary>
/// The size the navigable app is laid out in.
/// </summary>
public readonly record struct NavAppViewport(float Width, float Height);

/// <summary>
/// What the user did to one element of the app.
/// </summary>
public record NavAppInteraction(NavAppElementId ElementId, string Kind);

/// <summary>
/// One laid-out element of a navigable app.
/// </summary>
public interface IElementInstance
{
    NavAppElementId Id { get; }

    /// <summary>
    /// This element with the element of the same id as the new subtree replaced by it.
    /// </summary>
    IElementInstance Replace(ScrollableContainerElementInstance newSubtree);
}

/// <summary>
/// A scrollable container with the children laid out so far.
/// </summary>
public record ScrollableContainerElementInstance(NavAppElementId Id, IReadOnlyList<IElementInstance> Children) : IElementInstance
{
    public IElementInstance Replace(ScrollableContainerElementInstance newSubtree) =>
        newSubtree.Id == Id ? newSubtree : this with { Children = [.. Children.Select(c => c.Replace(newSubtree))] };
}

/// <summary>
/// One change to the laid-out tree after a scrollable container grew.
/// </summary>
public record LayoutMutation(NavAppElementId ElementId, float X, float Y, float Width, float Height);
