using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Choice;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Disclosure;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Prompt;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Runtime.UI;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The presenters of a list selection. A short list (up to <see cref="ListOption.InlineLimit"/>
/// options) is the grouped list on the step itself; a longer one is its prompt, the items chosen
/// (a multiple selection) and a button that shows the choice and opens the list full-screen.
/// </summary>
public static class ListSelectionPresenters
{
    public static IReadOnlyList<IStepControl> Create(ControlContext context, IListSelectionStrings strings, IUserStepStrings stepStrings,
        IDialogViewer dialogViewer, Action<ListSelectionInstanceId, IListSelectionListPresenter> listShowAction)
    {
        var choices = new ListSelectionChoices((InputInteractionItem)context.Item, () =>
            dialogViewer.ShowMessageDialog($"{context.Item.Label}: {stepStrings.RequiredField}", Actually.No<string>(), Actually.No<IStartableCommand>()));
        if (choices.Options.Count <= ListOption.InlineLimit)
            return [new ListSelectionListPresenter(context, choices, strings, fullscreen: false)];

        var prompt = new ListSelectionPromptPresenter(context with { TakesFocus = false }, choices, strings);
        var list = new ListSelectionListPresenter(context with { TakesFocus = true }, choices, strings, fullscreen: true);
        var instanceId = new ListSelectionInstanceId(Guid.NewGuid());
        var button = new ListSelectionDisclosureButtonPresenter(context, choices, strings, () => listShowAction(instanceId, list));
        List<IStepControl> Chosen() => choices.Multiple
            ? [.. choices.SelectedIndices.Select(index => new ListSelectionChosenItemPresenter(context with { TakesFocus = false }, choices, index))]
            : [];
        var chosen = Chosen();
        choices.OnChanged(() =>
        {
            var (old, next) = (chosen.Count, Chosen());
            chosen = next;
            return context.Step.Replace(prompt, old, next);
        });
        return [prompt, .. chosen, button];
    }
}

/// <summary>
/// What the presenters of one list selection share: its options, which are chosen (the step
/// variable: the option chosen, or in a multiple selection, one whose value is a sequence, the
/// sequence of those chosen), the collapsed categories and the filter.
/// </summary>
public sealed class ListSelectionChoices
{
    private readonly InputInteractionItem _item;
    private readonly Action _showRequired;
    private readonly SortedSet<int> _selected;
    private readonly HashSet<int> _collapsed = [];
    private readonly List<Func<Task>> _changed = [];

    public ListSelectionChoices(InputInteractionItem item, Action showRequired)
    {
        _item = item;
        _showRequired = showRequired;
        Options = [.. item.Options.Select(ListOption.Of)];
        Multiple = item.Value.IsMaterializedSequence(out var values);
        var keys = (values ?? [item.Value]).Select(ListOption.Key).ToHashSet();
        _selected = [.. Options.Select((option, index) => (option, index)).Where(entry => keys.Contains(ListOption.Key(entry.option.Value))).Select(entry => entry.index)];
        if (!Multiple && _selected.Count > 1)
            _selected = [_selected.Min];
    }

    public IReadOnlyList<ListOption> Options { get; }

    public bool Multiple { get; }

    public string Filter { get; private set; } = "";

    public IReadOnlyList<int> SelectedIndices => [.. _selected];

    public bool HasColors => Options.Any(option => option.Color.IsSome());

    public void OnChanged(Func<Task> changed) => _changed.Add(changed);

    /// <summary>
    /// Chooses the option (in a single selection in place of the one chosen) or, when it is chosen, lets it go.
    /// </summary>
    public Task Toggle(int index)
    {
        if (!_selected.Remove(index))
        {
            if (!Multiple)
                _selected.Clear();
            _selected.Add(index);
        }
        _item.Value = Multiple ? ValueFactory.Instance.Sequence([.. _selected.Select(i => Options[i].Value)])
            : _selected.Count == 0 ? ValueFactory.Instance.Null() : Options[_selected.Min].Value;
        return Changed();
    }

    public Task ToggleCategory(int category)
    {
        if (!_collapsed.Remove(category))
            _collapsed.Add(category);
        return Changed();
    }

    public Task ChangeFilter(string filter)
    {
        Filter = filter;
        return Changed();
    }

    /// <summary>
    /// A required selection with nothing chosen shows its message and refuses to move on.
    /// </summary>
    public bool Validate()
    {
        var empty = _item.Control.Required && _selected.Count == 0;
        if (empty)
            _showRequired();
        return !empty;
    }

    /// <summary>
    /// The options the filter keeps, each under its category (a collapsed category shows only itself).
    /// </summary>
    public IReadOnlyList<Either<ListSelectionListCategory, ListSelectionListRow>> Rows()
    {
        var rows = new List<Either<ListSelectionListCategory, ListSelectionListRow>>();
        foreach (var (category, number) in ListOption.Categories(Options).Select((category, number) => (category, number)))
        {
            var kept = category.Where(entry => entry.Option.Matches(Filter)).ToList();
            if (kept.Count == 0)
                continue;
            var collapsed = _collapsed.Contains(number);
            if (category.Key.Length > 0)
                rows.Add(new(new ListSelectionListCategory(category.Key, number, collapsed)));
            if (!collapsed)
                rows.AddRange(kept.Select((entry, place) => new Either<ListSelectionListCategory, ListSelectionListRow>(new ListSelectionListRow(entry.Option.Text,
                    entry.Option.Detail, entry.Option.Color, _selected.Contains(entry.Index), place == 0, Actually.No<string>(), Actually.No<Func<Task<Stream>>>(),
                    ContainsImages: false, new ListSelectionPosition(entry.Index)))));
        }
        return rows;
    }

    private async Task Changed()
    {
        foreach (var changed in _changed)
            await changed();
    }
}

/// <summary>
/// The list of a list selection, on the step (a short list) or full-screen: choosing a row toggles
/// it (a single selection's choice closes the full-screen list), categories collapse, the filter
/// keeps the rows that hold its text.
/// </summary>
public sealed class ListSelectionListPresenter : ControlPresenter<IListSelectionListView>, IListSelectionListPresenter
{
    private readonly ListSelectionChoices _choices;
    private readonly IListSelectionStrings _strings;
    private readonly bool _fullscreen;

    public ListSelectionListPresenter(ControlContext context, ListSelectionChoices choices, IListSelectionStrings strings, bool fullscreen) : base(context)
    {
        _choices = choices;
        _strings = strings;
        _fullscreen = fullscreen;
        OnToggleSelected = context.Actions.Create<ListSelectionPosition>(async position =>
        {
            await choices.Toggle(position.Index);
            if (fullscreen && !choices.Multiple)
                await View.Show(view => view.Close());
        });
        OnToggleCategory = context.Actions.Create<int>(choices.ToggleCategory);
        OnChangeFilter = context.Actions.Create<string>(choices.ChangeFilter);
        choices.OnChanged(() =>
        {
            var rows = choices.Rows();
            return View.Show(view => view.UpdateList(rows, choices.Filter, Visible(rows)));
        });
    }

    public PresenterAction<int> OnToggleCategory { get; }

    public PresenterAction<ListSelectionPosition> OnToggleSelected { get; }

    public PresenterAction<string> OnChangeFilter { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListSelectionGroupedList(this);

    public override Task<bool> Validate() => Task.FromResult(_fullscreen || _choices.Validate());

    protected override void Initialize(IListSelectionListView view)
    {
        var rows = _choices.Rows();
        view.Initialize(Label, rows, _strings, _choices.Multiple, _choices.Filter, _choices.HasColors, canUseCameraScanner: false, _choices.Options.Count,
            Context.TakesFocus, containsImages: false, Visible(rows));
    }

    private static int Visible(IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> rows) => rows.Count(row => row.Right().IsSome());
}

/// <summary>
/// The label of a list selection shown behind a button, with the filter the full-screen list opens with.
/// </summary>
public sealed class ListSelectionPromptPresenter : ControlPresenter<IListSelectionPromptView>, IListSelectionPromptPresenter
{
    private readonly ListSelectionChoices _choices;
    private readonly IListSelectionStrings _strings;

    public ListSelectionPromptPresenter(ControlContext context, ListSelectionChoices choices, IListSelectionStrings strings) : base(context)
    {
        _choices = choices;
        _strings = strings;
        OnChangeFilter = context.Actions.Create<string>(choices.ChangeFilter);
        choices.OnChanged(() => View.Show(view => view.UpdateFilter(choices.Filter)));
    }

    public PresenterAction<string> OnChangeFilter { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListSelectionPrompt(this);

    protected override void Initialize(IListSelectionPromptView view) => view.Initialize(Label, searchable: true, _choices.Filter, canUseCameraScanner: false, _strings);
}

/// <summary>
/// The button of a list selection shown behind it: the option chosen (a single selection) or the
/// invitation to choose; a click opens the full-screen list.
/// </summary>
public sealed class ListSelectionDisclosureButtonPresenter : ControlPresenter<IListSelectionDisclosureButtonView>, IListSelectionDisclosureButtonPresenter
{
    private readonly ListSelectionChoices _choices;
    private readonly IListSelectionStrings _strings;

    public ListSelectionDisclosureButtonPresenter(ControlContext context, ListSelectionChoices choices, IListSelectionStrings strings, Action open) : base(context)
    {
        _choices = choices;
        _strings = strings;
        OnClicked = context.Actions.Create(() =>
        {
            open();
            return Task.CompletedTask;
        });
        choices.OnChanged(() =>
        {
            var (text, detail, color) = Shown();
            return View.Show(view => view.Update(text, detail, color));
        });
    }

    public PresenterAction OnClicked { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListSelectionDisclosureButton(this);

    public override Task<bool> Validate() => Task.FromResult(_choices.Validate());

    protected override void Initialize(IListSelectionDisclosureButtonView view)
    {
        var (text, detail, color) = Shown();
        view.Initialize(text, detail, color);
    }

    private (string, IMaybe<string>, IMaybe<ColorCode>) Shown()
    {
        if (_choices.Multiple || _choices.SelectedIndices.Count == 0)
            return (_strings.Choose, Actually.No<string>(), Actually.No<ColorCode>());
        var chosen = _choices.Options[_choices.SelectedIndices[0]];
        return (chosen.Text, chosen.Detail.Length > 0 ? chosen.Detail.ToSome() : Actually.No<string>(), chosen.Color);
    }
}

/// <summary>
/// One option chosen in a multiple selection shown behind a button; deleting it lets it go.
/// </summary>
public sealed class ListSelectionChosenItemPresenter : ControlPresenter<IListSelectionChosenItemView>, IListSelectionChosenItemPresenter
{
    private readonly ListSelectionChoices _choices;
    private readonly ListOption _option;

    public ListSelectionChosenItemPresenter(ControlContext context, ListSelectionChoices choices, int index) : base(context)
    {
        _choices = choices;
        _option = choices.Options[index];
        OnDelete = context.Actions.Create(() => choices.Toggle(index));
    }

    public PresenterAction OnDelete { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListSelectionChosenItem(this);

    protected override void Initialize(IListSelectionChosenItemView view) => view.Initialize(_option.Text, _option.Detail, _option.Color, _choices.HasColors,
        Actually.No<string>(), Actually.No<Func<Task<Stream>>>(), containsImages: false);
}
