using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// One user step on screen: its controls in rows at the width the view reports, the control that
/// has the focus (a scanned value goes to it, else to the first control that takes one), and the
/// move on, which every control must allow first.
/// </summary>
public sealed class UserStepPresenter : IUserStepPresenter, IUserStepNavigation
{
    private readonly StepInstanceId _instanceId;
    private readonly Guid _stepId;
    private readonly Func<Task> _forward;
    private readonly UserStepControls _controls;
    private readonly List<IStepControl> _shown;
    private readonly EnrolledView<IUserStepView> _view;
    private ControlWidth _width = ControlWidth.Twelve;
    private IMaybe<IControlPresenter> _focused = Actually.No<IControlPresenter>();

    public UserStepPresenter(StepInstanceId instanceId, Guid stepId, Func<IUserStepNavigation, UserStepControls> createControls, Func<Task> forward,
        IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _instanceId = instanceId;
        _stepId = stepId;
        _forward = forward;
        _view = new EnrolledView<IUserStepView>(uiThreadRunner);
        _controls = createControls(this);
        _shown = [.. _controls.Controls];
        OnInitialize = presenterActionFactory.Create<ControlWidth>(width =>
            _view.Show(view => view.Initialize(_instanceId, _stepId, [.. _shown], Layout(_width = width), _controls.FocusIndex)));
        OnUpdateLayout = presenterActionFactory.Create<ControlWidth>(width => _view.Show(view => view.UpdateLayout(Layout(_width = width))));
        OnScannedValue = presenterActionFactory.Create<string>(value =>
        {
            var focused = _shown.Where(control => _focused.SelectOrFalse(presenter => ReferenceEquals(presenter, control))).ToList();
            _ = focused.Concat(_shown.ToList()).FirstOrDefault(control => control.TakeScannedValue(value));
            return Task.CompletedTask;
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
    /// Every control is asked (so each shows its own message); the step moves on only if all allow it.
    /// </summary>
    public async Task Forward()
    {
        var valid = true;
        foreach (var control in _shown.ToList())
            valid &= await control.Validate();
        if (valid)
            await _forward();
    }

    public Task Replace(IReadOnlyList<IStepControl> shown, IReadOnlyList<IStepControl> controls)
    {
        var start = _shown.FindIndex(control => ReferenceEquals(control, shown[0]));
        _shown.RemoveRange(start, shown.Count);
        _shown.InsertRange(start, controls);
        var layout = Layout(_width);
        return _view.Show(view => view.UpdateControlRange(start, shown.Count, controls, layout));
    }

    private ControlLayout Layout(ControlWidth width) => new(width,
        [.. _shown.Select(control => control is HeaderPresenter or UserStepButtonPresenter or GenericNoDataIndicatorPresenter)],
        [.. _shown.Select(control => control is HeaderPresenter)]);
}

/// <summary>
/// Rows of as many controls as fit twelve columns at the control width; a control that takes a row
/// of its own (a header, the step's button, the no-data indicator) breaks the rows, and a header
/// begins a new group.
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
