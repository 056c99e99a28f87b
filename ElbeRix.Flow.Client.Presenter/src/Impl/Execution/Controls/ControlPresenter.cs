using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Runtime.UI;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The user step a control is shown on, as its controls see it.
/// </summary>
public interface IUserStepNavigation
{
    /// <summary>
    /// Moves on to the next rest of the execution once every control of the step is valid.
    /// </summary>
    Task Forward();

    /// <summary>
    /// Shows <paramref name="controls"/> in place of the <paramref name="count"/> controls that follow
    /// <paramref name="after"/> (a control that shows a varying number of parts, such as the items
    /// chosen in a list selection).
    /// </summary>
    Task Replace(IStepControl after, int count, IReadOnlyList<IStepControl> controls);

    /// <summary>
    /// An input's value changed from <paramref name="before"/>: what depends on it is made anew.
    /// </summary>
    void InputChanged(InteractionItem item, Value before);

    /// <summary>
    /// Shows <paramref name="controls"/> in the place of <paramref name="shown"/>: the presenters of a
    /// control whose parts changed (a file gallery's files).
    /// </summary>
    Task Replace(IReadOnlyList<IStepControl> shown, IReadOnlyList<IStepControl> controls);
}

/// <summary>
/// A control of a user step as the user step presenter holds it: it goes to the view through the
/// mapper, it says whether its input may move on, and it may take a scanned value.
/// </summary>
public interface IStepControl : IControlSelector, IControlPresenter
{
    /// <summary>
    /// False (and the view told why) when the input cannot move on as it is.
    /// </summary>
    Task<bool> Validate();

    bool TakeScannedValue(string value);

    /// <summary>
    /// Whether the control takes the focus when the step is shown.
    /// </summary>
    bool TakesFocus => false;
}

/// <summary>
/// What a control presenter is made of: the engine's item of the control (its label, options and,
/// for an input, the value that moving on writes to its variable), the user step it is on and
/// whether it takes the focus when the step is shown; the execution keeps its binary values and runs its errands.
/// </summary>
public sealed record ControlContext(InteractionItem Item, IUserStepNavigation Step, bool TakesFocus, IUIThreadRunner UiThreadRunner, PresenterActionFactory Actions,
    IControlExecution Execution);

/// <summary>
/// The base of the control presenters: the view is enrolled on the UI thread and initialised by
/// <see cref="OnInitialize"/> (which each control view model starts right after enrolling). An
/// input reads and writes its step variable through <see cref="Value"/>: the engine's input item,
/// which sets the variable when the execution moves on.
/// </summary>
public abstract class ControlPresenter<TView> : IStepControl where TView : class
{
    protected ControlPresenter(ControlContext context)
    {
        Context = context;
        View = new EnrolledView<TView>(context.UiThreadRunner);
        OnInitialize = context.Actions.Create(() => View.Show(Initialize));
    }

    public PresenterAction OnInitialize { get; }

    protected ControlContext Context { get; }

    protected EnrolledView<TView> View { get; }

    protected string Label => Context.Item.Label;

    protected bool Required => Context.Item.Control.Required;

    public bool TakesFocus => Context.TakesFocus;

    /// <summary>
    /// The control's value; writing it (only an input can) sets the input the engine moves on with, and
    /// tells the step, so the data sources that depend on it run again.
    /// </summary>
    protected Value Value
    {
        get => Context.Item.Value;
        set
        {
            var before = Context.Item.Value;
            ((InputInteractionItem)Context.Item).Value = value;
            Context.Step.InputChanged(Context.Item, before);
        }
    }

    public Unenroller Enrol(TView view) => View.Enrol(view, _ => { });

    public abstract T Select<T>(IControlMapper<T> mapper);

    public virtual Task<bool> Validate() => Task.FromResult(true);

    public virtual bool TakeScannedValue(string value) => false;

    protected abstract void Initialize(TView view);

    /// <summary>
    /// Tells an input's view (a view model that is an <see cref="IControlState"/>) whether its value is in error.
    /// </summary>
    protected Task ShowInputState(bool error, string text) => View.Show(view => (view as IControlState)?.UpdateInputState(error, text));

    /// <summary>
    /// Whether the input may move on: refused when <paramref name="refused"/>, with the view told why.
    /// </summary>
    protected async Task<bool> Allow(bool refused, string text)
    {
        await ShowInputState(refused, refused ? text : "");
        return !refused;
    }

    /// <summary>
    /// False (and the view told so) when the control is required and <paramref name="empty"/>.
    /// </summary>
    protected Task<bool> Given(bool empty, IUserStepStrings strings) => Allow(Required && empty, strings.RequiredField);
}
