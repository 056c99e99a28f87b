/*
 * Connects a navigation-app screen to its presenter. User actions (going back, layout evaluation
 * with the viewport size, requests to extend a scroll container, interactions) are forwarded as
 * presenter commands through Start. The presenter calls back Started, OnRootElementReady and the
 * scroll callbacks, which set bound properties. Each setter raises a change notification for its
 * own property. Going to the previous view and scroll content running out are raised as events
 * instead of being stored.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels;

public class NavAppExecutionViewModel : ViewPresenterModel<INavAppExecutionView, INavAppExecutionViewPresenter>,
                                        INavAppExecutionView
{
    private string title = string.Empty;
    /// <summary>
    /// Stays null until Started runs. The getter's ! only silences the compiler, so an earlier read
    /// returns null.
    /// </summary>
    private ColorCode? bannerColor;
    /// <summary>
    /// Stays null until OnRootElementReady runs. Scroll extensions then replace it with a rebuilt
    /// tree rather than changing it in place.
    /// </summary>
    private IElementInstance rootElement;
    
    public string Title
    {
        get => title;
        set
        {
            title = value; 
            RaisePropertyChanged(nameof(Title));
        }
    }

    public ColorCode BannerColor
    {
        get => bannerColor!;
        private set
        {
            bannerColor = value;
            RaisePropertyChanged(nameof(BannerColor));
        }
    }

    public IElementInstance RootElement
    {
        get => rootElement!;
        private set
        {
            rootElement = value;
            RaisePropertyChanged(nameof(RootElement));
        }
    }

    /// <summary>
    /// Starts as true, so the view offers back navigation until the private setter changes it.
    /// </summary>
    private bool canGoBack = true;
    public bool CanGoBack
    {
        get => canGoBack;
        private set
        {
            canGoBack = value; 
            RaisePropertyChanged(nameof(CanGoBack));
        }
    }

    /// <summary>
    /// The delegate that starts the presenter's OnInitialize command is handed to the base
    /// constructor, not run here.
    /// </summary>
    public NavAppExecutionViewModel(INavAppExecutionViewPresenter presenter) : base(presenter,
        initialize: () => presenter.OnInitialize.Start())
    {
    }

    public void Back()
    {
        Presenter.OnBack.Start();
    }

    public void EvaluateLayout(float viewportWidth, float viewportHeight)
    {
        Presenter.OnEvaluateLayout.Start(new NavAppViewport(viewportWidth, viewportHeight));
    }

    public void RequestScrollableExtension(NavAppElementId scrollContainerId)
    {
        Presenter.OnRequestScrollableExtension.Start(scrollContainerId);
    }
    
    public void ReportInteraction(NavAppInteraction interaction)
    {
        Presenter.OnInteraction.Start(interaction);
    }

    /// <summary>
    /// Starts OnStarted, a separate command from the OnInitialize delegate given to the base class.
    /// </summary>
    public void Initialize()
    {
        Presenter.OnStarted.Start();
    }
    
    public void Started(string title, ColorCode bannerColor)
    {
        Title = title;
        BannerColor = bannerColor;
    }

    public void OnRootElementReady(IElementInstance rootElement)
    {
        RootElement = rootElement;
    }

    public void OnScrollableContentExtended(NavAppElementId scrollContainerId, IReadOnlyList<LayoutMutation> mutations,
        ScrollableContainerElementInstance newSubtree)
    {
        // Replace yields a new root that contains the extended subtree. Assigning it through the
        // setter raises a notification, so bound views redraw. If no root has arrived yet, ?.
        // assigns null.
        RootElement = RootElement?.Replace(newSubtree);
    }

    public void OnScrollableContentExhausted(NavAppElementId scrollContainerId)
    {
        // The id tells subscribers which container has no more content to load.
        ScrollableContentExhausted?.Invoke(this, scrollContainerId);
    }

    public void SetBusyness(bool status)
    {
        SetLoadMaskBusyness(status);
    }

    public void TransitionToPreviousView()
    {
        TransitionedToPreviousView?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler? TransitionedToPreviousView;
    public event EventHandler<NavAppElementId>? ScrollableContentExhausted;   
}
