/*
 * Checks rules shared by the client view models: where load-mask busyness goes, the enrol,
 * initialize and unenrol order, how a user step turns control selectors into view models and
 * reports focus, and which actions checkbox and inline-item changes start. Each test runs against
 * Recorder presenters and compares Recorder.Calls or view-model state.
 */
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Tests;

public class ViewModelRulesTests
{
    /// <summary>
    /// Counts Show and Hide calls so the test can see what reaches the override.
    /// </summary>
    private sealed class CountingMask : ILoadMask
    {
        public int Shown;
        public int Hidden;
        public void Show() => Shown++;
        public void Hide() => Hidden++;
    }

    [Fact]
    public void BusyMaskGoesToTheOverrideOnceOneIsSet()
    {
        var model = new EnvironmentViewModel(new EnvironmentPresenter(new Recorder()));
        model.SetLoadMaskBusyness(true);
        Assert.True(model.IsBusy);

        var mask = new CountingMask();
        // From here on, false then true reach the mask as one Hide and one Show. IsBusy stays true
        // from the earlier call, so the model's own flag is left alone once an override is set.
        model.OverrideLoadMask(mask);
        model.SetLoadMaskBusyness(false);
        model.SetLoadMaskBusyness(true);

        Assert.True(model.IsBusy);
        Assert.Equal((1, 1), (mask.Shown, mask.Hidden));
    }

    [Fact]
    public void EnrolRunsTheStartAfterTheViewIsEnrolledAndUnenrolReleasesItOnce()
    {
        var recorder = new Recorder();
        var model = new EnvironmentViewModel(new EnvironmentPresenter(recorder));

        // The model is enrolled as its own view. The second Unenrol adds no line, so release
        // happens once.
        model.Enrol(model);
        model.Unenrol();
        model.Unenrol();

        Assert.Equal(["enrol EnvironmentViewModel", "OnInitialize", "unenrol EnvironmentViewModel"], recorder.Calls);
    }

    /// <summary>
    /// Puts each control on its own row and never starts a group, so Rows[i].First is the i-th
    /// control.
    /// </summary>
    private sealed class OneRowEach : IControlLayout
    {
        public IEnumerable<IEnumerable<T>> InRows<T>(IReadOnlyList<T> controls) => controls.Select(c => new[] { c });

        public bool IsNewGroup(int rowIndex) => false;
    }

    /// <summary>
    /// Casts the mapper to the ControlViewModel mapper and casts the result back to T. This works
    /// only where the step maps controls to ControlViewModel.
    /// </summary>
    private sealed class Selector(Func<IControlMapper<ControlViewModel>, ControlViewModel> select) : IControlSelector
    {
        public T Select<T>(IControlMapper<T> mapper) => (T)(object)select((IControlMapper<ControlViewModel>)mapper);
    }

    [Fact]
    public void UserStepMapsEachControlKindToItsViewModelAndReportsFocus()
    {
        var recorder = new Recorder();
        // The width provider returns 700, which the initialize call below is expected to report as
        // ControlWidth Six.
        var step = new UserStepViewModel(new UserStepPresenter(recorder), () => 700, null!, new GridCalculatedSizeState(), null!, null!, _ => { });
        var checkBox = new CheckBoxPresenter(recorder);
        IControlSelector[] selectors =
        [
            new Selector(m => m.CheckBox(checkBox)),
            new Selector(m => m.TextInputMultiLine(new TextInputPresenter(recorder))),
        ];

        ((IUserStepView)step).Initialize(null, Guid.NewGuid(), selectors, new OneRowEach(), Actually.No<int>());
        // Focusing the checkbox row's control is expected to report its presenter through
        // OnFocusedControl.
        step.Rows[0].First.FocusControl();

        Assert.Equal([typeof(CheckBoxViewModel), typeof(TextInputViewModel)], step.Rows.Select(r => r.First.GetType()));
        Assert.Equal("OnInitialize(Six)", recorder.Calls[1]);
        Assert.Equal($"OnFocusedControl({checkBox})", recorder.Calls[^1]);
    }

    [Fact]
    public void SelectionRulesOfCheckBoxAndInlineItem()
    {
        var recorder = new Recorder();
        // The checkbox is initialized as checked, so setting true records nothing and setting
        // false records OnChangeCheckedState(False).
        var checkBox = new CheckBoxViewModel(new CheckBoxPresenter(recorder), Fun.Nop);
        ((ICheckBoxView)checkBox).Initialize("Prompt", true);
        checkBox.IsChecked = true;
        checkBox.IsChecked = false;

        var item = new ListSelectionInlineItemViewModel(new InlineItemPresenter(recorder), Fun.Nop);
        // Selecting the inline item starts OnToggle, and the item keeps IsSelected true
        // afterwards.
        item.IsSelected = true;

        Assert.Equal(["enrol CheckBoxViewModel", "OnInitialize", "OnChangeCheckedState(False)",
            "enrol ListSelectionInlineItemViewModel", "OnInitialize", "OnToggle"], recorder.Calls);
        Assert.True(item.IsSelected);
    }
}
