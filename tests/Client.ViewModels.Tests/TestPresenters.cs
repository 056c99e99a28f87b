/*
 * Implements each presenter interface the view-model tests use on top of one shared Recorder.
 * Every action property is built once, at construction, from Recorder.Act. Starting an action
 * appends its name to Recorder.Calls, followed by the argument in parentheses for typed actions.
 * Enrol and the unenroller it returns append "enrol" and "unenrol" lines, so tests can assert the
 * exact order of everything a view model did.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using Client.Glossary;

namespace Client.ViewModels.Tests;

/// <summary>
/// The tests' own presenters: every enrol, unenrol and started action is written to Calls.
/// </summary>
public class Recorder
{
    /// <summary>
    /// The factory is given a handler that rethrows any exception it receives.
    /// </summary>
    private readonly PresenterActionFactory _factory = new(e => throw e);
    /// <summary>
    /// Entries are appended in the order actions run. Tests compare the whole list, slices or
    /// filtered views of it.
    /// </summary>
    public List<string> Calls { get; } = [];

    public PresenterAction Act(string name) => _factory.Create(() => Record(name));
    /// <summary>
    /// The argument is formatted with its ToString. For example, false becomes
    /// "OnChangeCheckedState(False)" and a record becomes "OnToggleSelected(ListSelectionPosition {
    /// Index = 4 })".
    /// </summary>
    public PresenterAction<T> Act<T>(string name) => _factory.Create<T>(a => Record($"{name}({a})"));
    /// <summary>
    /// The line uses the view's runtime type name, such as "enrol EnvironmentViewModel", not the
    /// interface name.
    /// </summary>
    public Unenroller Enrol(object view)
    {
        Calls.Add($"enrol {view.GetType().Name}");
        // This lambda appends on every run, so a single "unenrol" line in Calls means the
        // unenroller ran once.
        return new Unenroller(() => Calls.Add($"unenrol {view.GetType().Name}"));
    }

    /// <summary>
    /// Records the call and returns a completed task, so each recorded action finishes at once.
    /// </summary>
    private Task Record(string call)
    {
        Calls.Add(call);
        return Task.CompletedTask;
    }
}

/// <summary>
/// The auto-property initializers run once per instance, so repeated reads return the same action.
/// </summary>
public class EnvironmentPresenter(Recorder r) : IEnvironmentViewPresenter
{
    public Unenroller Enrol(IEnvironmentView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    public PresenterAction<string> OnSearch { get; } = r.Act<string>("OnSearch");
    public PresenterAction<EnvironmentId> OnEnvironmentSelected { get; } = r.Act<EnvironmentId>("OnEnvironmentSelected");
    public PresenterAction OnLogOut { get; } = r.Act("OnLogOut");
}

public class CheckBoxPresenter(Recorder r) : ICheckBoxPresenter
{
    public Unenroller Enrol(ICheckBoxView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    public PresenterAction<bool> OnChangeCheckedState { get; } = r.Act<bool>("OnChangeCheckedState");
}

public class TextInputPresenter(Recorder r) : ITextInputPresenter
{
    public Unenroller Enrol(ITextInputView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    public PresenterAction<string> OnChangeValue { get; } = r.Act<string>("OnChangeValue");
    public PresenterAction OnCompleted { get; } = r.Act("OnCompleted");
}

public class InlineItemPresenter(Recorder r) : IListSelectionInlineItemPresenter
{
    public Unenroller Enrol(IListSelectionInlineItemView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    public PresenterAction OnToggle { get; } = r.Act("OnToggle");
}

public class UserStepPresenter(Recorder r) : IUserStepPresenter
{
    public Unenroller Enrol(IUserStepView view) => r.Enrol(view);
    /// <summary>
    /// Initialization carries a ControlWidth. ViewModelRulesTests expects "OnInitialize(Six)" for a
    /// 700 width provider.
    /// </summary>
    public PresenterAction<ControlWidth> OnInitialize { get; } = r.Act<ControlWidth>("OnInitialize");
    public PresenterAction<ControlWidth> OnUpdateLayout { get; } = r.Act<ControlWidth>("OnUpdateLayout");
    public PresenterAction<string> OnScannedValue { get; } = r.Act<string>("OnScannedValue");
    /// <summary>
    /// The focused presenter is recorded through its ToString, and the test compares against the
    /// same presenter's interpolation.
    /// </summary>
    public PresenterAction<IControlPresenter> OnFocusedControl { get; } = r.Act<IControlPresenter>("OnFocusedControl");
    public PresenterAction OnBlurredControl { get; } = r.Act("OnBlurredControl");
}

public class GridTablePresenter(Recorder r) : IGridTablePresenter
{
    public Unenroller Enrol(IGridTableView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    public PresenterAction OnStarted { get; } = r.Act("OnStarted");
    public PresenterAction<string> OnChangeFilter { get; } = r.Act<string>("OnChangeFilter");
    public PresenterAction<int> OnChangeSorting { get; } = r.Act<int>("OnChangeSorting");
    public PresenterAction<GridRowId> OnSelectRow { get; } = r.Act<GridRowId>("OnSelectRow");
    public PresenterAction<GridRowId> OnDeselectRow { get; } = r.Act<GridRowId>("OnDeselectRow");
    public PresenterAction OnSelectAllRows { get; } = r.Act("OnSelectAllRows");
    public PresenterAction OnDeselectAllRows { get; } = r.Act("OnDeselectAllRows");
    public PresenterAction OnRefreshRows { get; } = r.Act("OnRefreshRows");
    public PresenterAction OnDeleteSelectedRows { get; } = r.Act("OnDeleteSelectedRows");
    public PresenterAction OnAddRow { get; } = r.Act("OnAddRow");
    /// <summary>
    /// Throws, so grid tests using this presenter must not open row details.
    /// </summary>
    public Task<IGridDetailPresenter> CreateDetailPresenter(GridRowId rowId) => throw new NotSupportedException();
}

public class ListPresenter(Recorder r) : IListSelectionListPresenter
{
    public Unenroller Enrol(IListSelectionListView view) => r.Enrol(view);
    public PresenterAction OnInitialize { get; } = r.Act("OnInitialize");
    /// <summary>
    /// Categories are reported by their number, which is an int.
    /// </summary>
    public PresenterAction<int> OnToggleCategory { get; } = r.Act<int>("OnToggleCategory");
    public PresenterAction<ListSelectionPosition> OnToggleSelected { get; } = r.Act<ListSelectionPosition>("OnToggleSelected");
    public PresenterAction<string> OnChangeFilter { get; } = r.Act<string>("OnChangeFilter");
}
