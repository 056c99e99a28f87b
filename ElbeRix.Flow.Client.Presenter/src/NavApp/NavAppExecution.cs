/*
 * Presenter and view contracts of a running navigable app. The view passes layout evaluation for a
 * viewport, requests to extend a scrollable element, and user interactions to the presenter. The
 * view is given the root element tree, scroll extensions, the busy state and a back transition.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.NavApp;

public interface INavAppExecutionViewPresenter : IViewPresenter<INavAppExecutionView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
    PresenterAction OnBack { get; }
    PresenterAction<NavAppViewport> OnEvaluateLayout { get; }
    PresenterAction<NavAppElementId> OnRequestScrollableExtension { get; }
    PresenterAction<NavAppInteraction> OnInteraction { get; }
}

public interface INavAppExecutionView
{
    void Initialize();
    void Started(string title, ColorCode bannerColor);
    void OnRootElementReady(IElementInstance rootElement);
    /// <summary>
    /// newSubtree carries the container's id, so IElementInstance.Replace can swap it into the tree
    /// from OnRootElementReady.
    /// </summary>
    void OnScrollableContentExtended(NavAppElementId scrollContainerId, IReadOnlyList<LayoutMutation> mutations, ScrollableContainerElementInstance newSubtree);
    void OnScrollableContentExhausted(NavAppElementId scrollContainerId);
    void SetBusyness(bool status);
    void TransitionToPreviousView();
}
