using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.Item;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The errands of a sub-task: its variable is their sequence, each a record with its <c>title</c>,
/// <c>done</c> once its workflow ended, and the values it runs with (its other members). An errand
/// runs the control's workflow as a sub-workflow with those values; while it runs, its record
/// names the sub-workflow's execution, and at the end its values are the ones the sub-workflow ended
/// with.
/// </summary>
public static class Errands
{
    private const string Title = "title";
    private const string Done = "done";
    private const string Execution = "execution";

    public static IReadOnlyList<Value> Of(Value subTask) => subTask.Items();

    public static bool IsDone(Value errand) => errand.Field(Done).IsBoolean(out var isDone) && isDone;

    public static string TitleOf(Value errand, int index, string label) => ValueTexts.Of(errand.Field(Title)) is { Length: > 0 } title
        ? title
        : $"{label} {index + 1}";

    /// <summary>
    /// The errand as the errand list shows it: its values other than the title are its chips.
    /// </summary>
    public static Errand Show(Value errand, int index, string label) => new(index, TitleOf(errand, index, label), IsDone(errand), isRemovable: true,
        [.. Values(errand).Select(field => (field.Key, ValueTexts.Of(field.Value))).Where(field => field.Item2.Length > 0)]);

    /// <summary>
    /// The start variables of the errand's sub-workflow.
    /// </summary>
    public static IReadOnlyDictionary<string, Value> StartValues(Value errand) => Fields(errand).Where(field => field.Key is not (Done or Execution))
        .ToDictionary(field => field.Key, field => field.Value);

    public static Value Running(Value errand, ExecutionId execution) => Record(Fields(errand).Where(field => field.Key != Execution)
        .Append(new(Execution, ValueFactory.Instance.Text(execution.Value.ToString()))));

    /// <summary>
    /// The sub-task with the errand that ran as <paramref name="execution"/> done, its values taken
    /// from the sub-workflow's end; the same value when none of its errands ran so.
    /// </summary>
    public static Value Ended(Value subTask, ExecutionId execution, IReadOnlyDictionary<string, Value> variables)
    {
        var errands = Of(subTask);
        var ended = errands.Select(errand => ValueTexts.Of(errand.Field(Execution)) == execution.Value.ToString()
            ? Record(Fields(errand).Where(field => field.Key is not (Execution or Done))
                .Select(field => new KeyValuePair<string, Value>(field.Key, field.Key != Title ? variables.GetValueOrDefault(field.Key, field.Value) : field.Value))
                .Append(new(Done, ValueFactory.Instance.Boolean(true))))
            : errand).ToList();
        return ended.SequenceEqual(errands) ? subTask : ValueFactory.Instance.Sequence(ended);
    }

    private static IReadOnlyDictionary<string, Value> Fields(Value errand) => errand.IsRecord(out var fields) ? fields : new Dictionary<string, Value>();

    private static IEnumerable<KeyValuePair<string, Value>> Values(Value errand) => Fields(errand).Where(field => field.Key is not (Title or Done or Execution));

    private static Value Record(IEnumerable<KeyValuePair<string, Value>> fields) => ValueFactory.Instance.Record(fields.ToDictionary());
}

/// <summary>
/// A sub-task in its step: its title with how many of its errands are done; opening shows the
/// errand list (a sub-task whose errands are all done is closed), and coming back from it shows
/// the errands as they are now. A required sub-task refuses to move on before all its errands are done.
/// </summary>
public sealed class SubTaskListItemPresenter : ControlPresenter<ISubTaskListItemView>, ISubTaskListItemPresenter
{
    private readonly Guid _identity = Guid.NewGuid();
    private readonly IUserStepStrings _strings;

    public SubTaskListItemPresenter(ControlContext context, Action<Guid, ISubTaskErrandListPresenter> showErrandListAction, IErrorDispatcher errorDispatcher,
        IUserStepStrings strings) : base(context)
    {
        _strings = strings;
        OnOpen = context.Actions.Create(() =>
        {
            showErrandListAction(_identity, new SubTaskErrandListPresenter(this, errorDispatcher));
            return Task.CompletedTask;
        });
        OnRefreshSubtasks = context.Actions.Create(() => View.Show(view => view.UpdateErrandCount(Pills())));
    }

    public PresenterAction OnOpen { get; }

    public PresenterAction OnRefreshSubtasks { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.SubTaskListItem(this);

    public override Task<bool> Validate() => Given(Open, _strings);

    protected override void Initialize(ISubTaskListItemView view) =>
        view.Initialize(Label, icon: "", isEnabled: Open, Pills(), ColorCode.Black, _identity);

    /// <summary>
    /// Whether the sub-task is still open: it has no errands, or not all of them are done.
    /// </summary>
    private bool Open => !(Errands.Of(Value) is { Count: > 0 } errands && errands.All(Errands.IsDone));

    private IReadOnlyCollection<string> Pills() => Errands.Of(Value) is { Count: > 0 } errands ? [$"{errands.Count(Errands.IsDone)}/{errands.Count}"] : [];

    private IReadOnlyList<Errand> Shown() => [.. Errands.Of(Value).Select((errand, index) => Errands.Show(errand, index, Label))];

    /// <summary>
    /// The errand list of a sub-task: opening an errand runs it (again, unless it is done) as a
    /// sub-workflow shown in its own execution view; adding appends an errand titled after the
    /// sub-task; removing drops one. Only a sub-task with a workflow can add errands.
    /// </summary>
    private sealed class SubTaskErrandListPresenter : ISubTaskErrandListPresenter
    {
        private readonly EnrolledView<ISubTaskErrandListView> _view;

        public SubTaskErrandListPresenter(SubTaskListItemPresenter subTask, IErrorDispatcher errorDispatcher)
        {
            var context = subTask.Context;
            var workflow = context.Item.Control.Workflow;
            _view = new EnrolledView<ISubTaskErrandListView>(context.UiThreadRunner);
            var mask = _view.LoadMask((_, _) => { });
            Task Change(IReadOnlyList<Value> errands)
            {
                subTask.Value = ValueFactory.Instance.Sequence(errands);
                return _view.Show(view => view.UpdateErrands(subTask.Shown()));
            }
            OnInitialize = context.Actions.Create(() => _view.Show(view => view.Initialize(subTask._identity, subTask.Label, subTask.Shown(), canAdd: workflow.HasValue)));
            OnOpenErrand = context.Actions.Create<Errand>(mask, errorDispatcher, async errand =>
            {
                var errands = Errands.Of(subTask.Value).ToList();
                if (Errands.IsDone(errands[errand.Index()]) || workflow is not { } app)
                    return;
                var execution = await context.Execution.StartErrand(app, errand.Title(), Errands.StartValues(errands[errand.Index()]));
                errands[errand.Index()] = Errands.Running(errands[errand.Index()], execution);
                await Change(errands);
                await _view.Show(view => view.TransitionToExecutionView(execution));
            });
            OnAddErrand = context.Actions.Create(() => Change([.. Errands.Of(subTask.Value),
                ValueFactory.Instance.Record(new Dictionary<string, Value> { ["title"] = ValueFactory.Instance.Text($"{subTask.Label} {Errands.Of(subTask.Value).Count + 1}") })]));
            OnRemoveErrand = context.Actions.Create<Errand>(errand => Change([.. Errands.Of(subTask.Value).Where((_, index) => index != errand.Index())]));
        }

        public PresenterAction OnInitialize { get; }

        public PresenterAction<Errand> OnOpenErrand { get; }

        public PresenterAction OnAddErrand { get; }

        public PresenterAction<Errand> OnRemoveErrand { get; }

        public Unenroller Enrol(ISubTaskErrandListView view) => _view.Enrol(view, _ => { });
    }
}
