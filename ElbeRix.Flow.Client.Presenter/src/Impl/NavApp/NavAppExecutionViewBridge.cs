using Client.Core.Execution;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

public interface INavAppExecutionViewQuerist
{
    /// <summary>
    /// The app's title and colour, once the app is downloaded.
    /// </summary>
    Task<(string Title, ColorCode Color)> GetBanner();
}

public interface INavAppExecutionViewMutator
{
    /// <summary>
    /// Downloads the app (once; later calls wait for the same download).
    /// </summary>
    Task Load();

    /// <summary>
    /// Lays the app's first step out in the viewport.
    /// </summary>
    Task<IElementInstance> Layout(NavAppViewport viewport);

    /// <summary>
    /// Keeps what the user did and lays the step out again.
    /// </summary>
    Task<IElementInstance> Interact(NavAppInteraction interaction);

    /// <summary>
    /// Lays out the next page of the scrollable container's items, if it has more.
    /// </summary>
    Task<NavAppExtension> ExtendScrollable(NavAppElementId scrollContainerId);
}

/// <summary>
/// What asking a scrollable container for more gave: its grown subtree with the elements whose place changed, or
/// nothing more.
/// </summary>
public abstract record NavAppExtension
{
    public sealed record Extended(IReadOnlyList<LayoutMutation> Mutations, ScrollableContainerElementInstance Subtree) : NavAppExtension;
    public sealed record Exhausted : NavAppExtension;
}

/// <summary>
/// Runs one nav app: downloads it through Client.Core's factory and keeps what the user did in it (the values
/// given, the pages of the scrollable containers, the viewport) to lay its first step out with the evaluator.
/// </summary>
public class NavAppExecutionViewBridge(
    NavAppExecutionStartParameters? startParameters,
    INavAppExecutionFactory navAppExecutionFactory,
    NavAppLayoutEvaluator navAppLayoutEvaluator) : INavAppExecutionViewQuerist, INavAppExecutionViewMutator
{
    private readonly Lock _loadLock = new();
    private readonly SemaphoreSlim _layoutLock = new(1, 1);
    private readonly Dictionary<string, Value> _values = [];
    private readonly Dictionary<NavAppElementId, int> _pages = [];
    private Task<NavAppExecution>? _execution;
    private NavAppViewport _viewport;
    private NavAppLayout? _layout;

    public Task Load() => Execution();

    public async Task<(string Title, ColorCode Color)> GetBanner()
    {
        var execution = await Execution();
        return (execution.Title, ColorCode.Parse(execution.Color).Otherwise(ColorCode.White));
    }

    public Task<IElementInstance> Layout(NavAppViewport viewport) => Locked(async () =>
    {
        _viewport = viewport;
        return (await Evaluate()).Root;
    });

    public Task<IElementInstance> Interact(NavAppInteraction interaction) => Locked(async () =>
    {
        _values[interaction.ElementId] = interaction switch
        {
            NavAppInteraction.ToggleChanged toggle => ValueFactory.Instance.Boolean(toggle.Value),
            _ => throw new ArgumentOutOfRangeException(nameof(interaction), interaction, "Unknown interaction."),
        };
        return (await Evaluate()).Root;
    });

    public Task<NavAppExtension> ExtendScrollable(NavAppElementId scrollContainerId) => Locked<NavAppExtension>(async () =>
    {
        if (_layout is not { } before || !before.ExtensibleContainers.Contains(scrollContainerId))
            return new NavAppExtension.Exhausted();
        _pages[scrollContainerId] = _pages.GetValueOrDefault(scrollContainerId, 1) + 1;
        var after = await Evaluate();
        var placed = Elements(before.Root).ToDictionary(element => element.Id, element => element.Layout);
        var subtree = Elements(after.Root).OfType<ScrollableContainerElementInstance>().Single(element => element.Id == scrollContainerId);
        return new NavAppExtension.Extended(
            [.. Elements(after.Root)
                .Where(element => !placed.TryGetValue(element.Id, out var layout) || layout != element.Layout)
                .Select(element => new LayoutMutation(element.Id, element.Layout.X, element.Layout.Y, element.Layout.Width, element.Layout.Height))],
            subtree);
    });

    private Task<NavAppExecution> Execution()
    {
        lock (_loadLock)
            return _execution ??= startParameters is { } start
                ? navAppExecutionFactory.CreateNavAppExecution(start.AppVersionReference, start.ApplicationPackageId)
                : Task.FromException<NavAppExecution>(new InvalidOperationException("No nav app was given to start."));
    }

    private async Task<NavAppLayout> Evaluate()
    {
        var workflow = (await Execution()).NavAppWorkflow;
        var step = workflow.Steps.FirstOrDefault(step => step.Id == workflow.RootStepId)
                   ?? throw new InvalidOperationException($"The nav app has no step '{workflow.RootStepId}'.");
        return _layout = await navAppLayoutEvaluator.Evaluate(step.Configuration.RootElement, new NavAppState(
            new Dictionary<string, Value>(_values), new Dictionary<NavAppElementId, int>(_pages)), _viewport);
    }

    private async Task<T> Locked<T>(Func<Task<T>> work)
    {
        await _layoutLock.WaitAsync();
        try
        {
            return await work();
        }
        finally
        {
            _layoutLock.Release();
        }
    }

    private static IEnumerable<IElementInstance> Elements(IElementInstance element) => element switch
    {
        ContainerElementInstance container => container.Children.SelectMany(Elements).Prepend(element),
        ScrollableContainerElementInstance scrollable => scrollable.Children.SelectMany(Elements).Prepend(element),
        RepeaterElementInstance repeater => repeater.Children.SelectMany(Elements).Prepend(element),
        _ => [element],
    };
}
