using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Button;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Category;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Header;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// One user step on screen: its controls in rows at the width the view reports, the control that
/// has the focus (a scanned value goes to the step's scanner trigger, else to it, else to the first
/// control that takes one), the controls made anew after an input that a data source depends on
/// changed, and the move on, which every control must allow first (and which runs once).
/// </summary>
public sealed class UserStepPresenter : IUserStepPresenter, IUserStepNavigation
{
    private readonly StepInstanceId _instanceId;
    private readonly Guid _stepId;
    private readonly Func<Task> _forward;
    private readonly Func<IUserStepNavigation, UserStepControls> _createControls;
    private readonly UserStepControls _shown;
    private readonly EnrolledView<IUserStepView> _view;
    private readonly PresenterAction<(InteractionItem Item, Value Before)> _onInputChanged;
    private IReadOnlyList<IStepControl> _controls;
    private ControlWidth _width = ControlWidth.Twelve;
    private IMaybe<IControlPresenter> _focused = Actually.No<IControlPresenter>();
    private int _leaving;
    private bool _made;

    public UserStepPresenter(StepInstanceId instanceId, Guid stepId, Func<IUserStepNavigation, UserStepControls> createControls, Func<Task> forward,
        Func<InteractionItem, Value, Task<IMaybe<int>>> reloadOnInputChange, Func<string, Task<IMaybe<int>>> takeScan,
        IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _instanceId = instanceId;
        _stepId = stepId;
        _forward = forward;
        _createControls = createControls;
        _view = new EnrolledView<IUserStepView>(uiThreadRunner);
        _onInputChanged = presenterActionFactory.Create<(InteractionItem Item, Value Before)>(async change =>
        {
            if ((await reloadOnInputChange(change.Item, change.Before)).TryGetValue(out var first))
                await Renew(first);
        });
        _shown = createControls(this);
        _controls = _shown.Controls;
        _made = true;
        OnInitialize = presenterActionFactory.Create<ControlWidth>(width =>
        {
            _width = width;
            return _view.Show(view => view.Initialize(_instanceId, _stepId, _controls, Layout(width), _shown.FocusIndex));
        });
        OnUpdateLayout = presenterActionFactory.Create<ControlWidth>(width =>
        {
            _width = width;
            return _view.Show(view => view.UpdateLayout(Layout(width)));
        });
        OnScannedValue = presenterActionFactory.Create<string>(async value =>
        {
            if ((await takeScan(value)).TryGetValue(out var filled))
            {
                await Renew(filled);
                return;
            }
            var controls = _controls;
            var focused = controls.Where(control => _focused.SelectOrFalse(presenter => ReferenceEquals(presenter, control)));
            _ = focused.Concat(controls).FirstOrDefault(control => control.TakeScannedValue(value));
        });
        OnFocusedControl = presenterActionFactory.Create<IControlPresenter>(presenter =>
        {
            _focused = presenter.ToSome();
            return Task.CompletedTask;
        });
        OnBlurredControl = presenterActionFactory.Create(() =>
        {
            _focused = Actually.No<IControlPresenter>();
            return Task.CompletedTask;
        });
    }

    public PresenterAction<ControlWidth> OnInitialize { get; }

    public PresenterAction<ControlWidth> OnUpdateLayout { get; }

    public PresenterAction<string> OnScannedValue { get; }

    public PresenterAction<IControlPresenter> OnFocusedControl { get; }

    public PresenterAction OnBlurredControl { get; }

    public Unenroller Enrol(IUserStepView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// Every control is asked (so each shows its own message); the step moves on only if all allow it,
    /// and only once (the button, a completed input and the auto-forward may all ask).
    /// </summary>
    public async Task Forward()
    {
        if (Interlocked.Exchange(ref _leaving, 1) == 1)
            return;
        var valid = true;
        foreach (var control in _controls)
            valid &= await control.Validate();
        try
        {
            if (valid)
                await _forward();
            else
                _leaving = 0;
        }
        catch
        {
            _leaving = 0;
            throw;
        }
    }

    /// <summary>
    /// A value a control sets while the controls are being made is the item's own, and changes nothing.
    /// </summary>
    public void InputChanged(InteractionItem item, Value before)
    {
        if (_made)
            _onInputChanged.Start((item, before));
    }

    public Task Replace(IStepControl after, int count, IReadOnlyList<IStepControl> controls) =>
        Replace(_controls.ToList().IndexOf(after) + 1, count, controls);

    private Task Replace(int start, int count, IReadOnlyList<IStepControl> controls)
    {
        _controls = [.. _controls.Take(start), .. controls, .. _controls.Skip(start + count)];
        var layout = Layout(_width);
        return _view.Show(view => view.UpdateControlRange(start, count, controls, layout));
    }

    /// <summary>
    /// The controls from <paramref name="first"/> up to the step's button are made anew from the engine's items.
    /// </summary>
    private Task Renew(int first)
    {
        var made = _createControls(this).Controls;
        var old = _controls;
        var count = old.Count - 1 - first;
        var renewed = made.Skip(first).Take(made.Count - 1 - first).ToList();
        _controls = [.. old.Take(first), .. renewed, old[^1]];
        return _view.Show(view => view.UpdateControlRange(first, count, renewed, Layout(_width)));
    }

    public Task Replace(IReadOnlyList<IStepControl> shown, IReadOnlyList<IStepControl> controls)
    {
        var start = _controls.ToList().FindIndex(control => ReferenceEquals(control, shown[0]));
        return Replace(start, shown.Count, controls);
    }

    private ControlLayout Layout(ControlWidth width) => new(width,
        [.. _controls.Select(control => control is HeaderPresenter or UserStepButtonPresenter or GenericNoDataIndicatorPresenter
            or IFileGalleryHeaderPresenter or IFileGalleryCategoryPresenter or IFileGalleryButtonPresenter or ImageSelectionHeaderPresenter
            or ImageSelectionRowPresenter or ListPresentationPromptPresenter or ListPresentationCategoryPresenter or ListPresentationItemPresenter
            or CalendarDatePickerPresenter or CalendarBlurbsPresenter or CalendarAdderPresenter or ListSelectionPromptPresenter
            or ListSelectionDisclosureButtonPresenter)],
        [.. _controls.Select(control => control is HeaderPresenter)]);
}

/// <summary>
/// Rows of as many controls as fit twelve columns at the control width; a control that takes a row
/// of its own breaks the rows: a header, the step's button, the no-data indicator and, of a control made of
/// several parts, those that head it (a file gallery's header and categories, an image selection's label, a
/// list presentation's prompt and headings, a calendar's month picker and notes, a list selection's prompt),
/// those that close it (the gallery's and the calendar's add buttons, the list selection's button) and those
/// that are rows themselves (the rows of images, a list presentation's rows), so that its other parts (a
/// gallery's files, a calendar's entries, the items chosen) stand in rows between them. A header begins a
/// new group.
/// </summary>
public sealed class ControlLayout : IControlLayout
{
    private readonly List<List<int>> _rows = [];
    private readonly List<bool> _newGroup = [];

    public ControlLayout(ControlWidth width, IReadOnlyList<bool> ownRow, IReadOnlyList<bool> startsGroup)
    {
        var perRow = 12 / (int)width;
        for (var index = 0; index < ownRow.Count; index++)
        {
            if (ownRow[index] || _rows.Count == 0 || ownRow[index - 1] || _rows[^1].Count == perRow)
            {
                _rows.Add([]);
                _newGroup.Add(startsGroup[index]);
            }
            _rows[^1].Add(index);
        }
    }

    public IEnumerable<IEnumerable<T>> InRows<T>(IReadOnlyList<T> controls) => _rows.Select(row => row.Where(index => index < controls.Count).Select(index => controls[index]));

    public bool IsNewGroup(int rowIndex) => rowIndex < _newGroup.Count && _newGroup[rowIndex];
}
