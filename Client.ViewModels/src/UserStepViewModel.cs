/*
 * Drives one user step screen: it turns the presenter's control selectors into control view
 * models, arranges them into rows by a layout, and forwards focus, blur, scan and layout changes
 * to the presenter. The one list of control view models is the shared state that rows, focus
 * handling and default-button clicks all read. The constructor builds the mapper with this class's
 * focus and blur callbacks, enrols, and starts initialization with a span from the current screen
 * width. Each content change through Initialize or UpdateControlRange rebuilds the rows and calls
 * the content-changed callback.
 */
using Client.Glossary;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class UserStepViewModel : ViewModel, IUserStepView
{
    private readonly ControlViewModelMapper _mapper;
    private readonly IUserStepPresenter _presenter;
    private readonly Func<int> _getScreenWidth;
    private readonly Action<UserStepViewModel> _contentChanged;
    public IUserStepStrings UserStepStrings { get; }

    /// <summary>
    /// Replaced as a whole by Initialize and in part by UpdateControlRange; focus indexes refer to
    /// positions in this list.
    /// </summary>
    private List<ControlViewModel> _controlViewModels = [];
    public ResettableCollection<RowViewModel> Rows { get; } = new();
    public UserStepViewModel(
        IUserStepPresenter presenter,
        Func<int> getScreenWidth,
        ITextMeasurerProvider textMeasurerProvider,
        GridCalculatedSizeState gridSizer,
        IColumnSizeLookup columnSizeLookup,
        IUserStepStrings userStepStrings,
        Action<UserStepViewModel> contentChanged
    )
    {
        _presenter = presenter;
        _getScreenWidth = getScreenWidth;
        _contentChanged = contentChanged;
        _mapper = new ControlViewModelMapper(getScreenWidth, PresenterGotFocus, PresenterGotBlurred, textMeasurerProvider,
            gridSizer,
            columnSizeLookup);
        UserStepStrings = userStepStrings;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start(GetControlSpan(getScreenWidth.Invoke()));
    }

    public IControlLayout? ControlLayout { get; private set; }
    public StepInstanceId? StepInstanceId { get; private set; }
    public Guid UserStepIdentifier { get; private set; }

    public void SetMeasureSpecsCommand()
    {
        // Sends the presenter the span for the screen width at the moment of the call.
        _presenter.OnUpdateLayout.Start(
            GetControlSpan(_getScreenWidth.Invoke())
        );
    }

    public void OnScanned(ScannedValue scanned)
    {
        _presenter.OnScannedValue.Start(scanned.Value);
    }

    public event EventHandler<FocusControlEventArgs>? OnFocusControl;

    public void ClickDefaultUserStepButton()
    {
        // Only the first combined button control is checked; when one exists, standalone buttons
        // are ignored.
        var combinedControl = _controlViewModels
            .OfType<CombinedUserStepButtonsViewModel>()
            .FirstOrDefault();
        if (null != combinedControl)
        {
            // Pairs each button with its index and keeps the index of the first that is both
            // default and enabled. The nullable int makes no match, or a null Buttons list, yield
            // null so nothing is clicked.
            var button = combinedControl.Buttons
                ?.Select((button, index) => new { button, index })
                .Where(pair => pair.button.IsDefault() && pair.button.IsEnabled())
                .Select(pair => (int?)pair.index)
                .FirstOrDefault();
            if (button != null)
            {
                combinedControl.Click((int)button);
            }
        }
        else
        {
            // ReSharper disable once ReplaceWithSingleCallToFirstOrDefault
            _controlViewModels
                .OfType<UserStepButtonViewModel>()
                .Where(button => button.IsDefault && button.Enabled)
                .FirstOrDefault()
                ?.Click();
        }
    }

    void IUserStepView.FocusControl(int index)
    {
        // An index at or past the end of the list is ignored; otherwise the control gets focus and
        // listeners receive the focused control view model.
        if (_controlViewModels.Count > index)
        {
            var controlViewModel = _controlViewModels[index];
            controlViewModel.FocusControl();
            OnFocusControl?.Invoke(this,
                new FocusControlEventArgs(controlViewModel));
        }
    }

    void IUserStepView.BlurFocus()
    {
        // Do nothing.
    }

    private static ControlWidth GetControlSpan(int width)
    {
        // Breakpoints on the width: below 576 gives Twelve, below 768 Six, below 992 Four,
        // otherwise Three; for example 700 gives Six.
        if (width < 576) return ControlWidth.Twelve;
        if (width < 768) return ControlWidth.Six;
        return width < 992 ? ControlWidth.Four : ControlWidth.Three;
    }

    void IUserStepView.Initialize(StepInstanceId? stepInstanceId, Guid userStepIdentifier,
        IReadOnlyList<IControlSelector> controlSelectors,
        IControlLayout layout, IMaybe<int> currentFocusIndex)
    {
        StepInstanceId = stepInstanceId;
        UserStepIdentifier = userStepIdentifier;
        _controlViewModels = controlSelectors.Select(c => c.Select(_mapper)).ToList();
        if (currentFocusIndex.TryGetValue(out var index))
        {
            // A focus index beyond the list falls back to the last control: with three controls
            // and index 5, control 2 gets active focus.
            if (index >= _controlViewModels.Count)
                _controlViewModels[^1].SetActiveFocus();
            else
                _controlViewModels[index].SetActiveFocus();
        }

        UpdateRows(layout);
        RaisePropertyChanged(nameof(ControlLayout));
        RaisePropertyChanged(nameof(Rows));
        _contentChanged(this);
    }

    void IUserStepView.UpdateControlRange(int start, int count,
        IReadOnlyList<IControlSelector> newControlSelectors, IControlLayout layout)
    {
        // Swaps count entries from start for freshly mapped ones; the rows are then rebuilt
        // because they hold the view models themselves.
        _controlViewModels.ReplaceRange(start, count,
            newControlSelectors.Select(c => c.Select(_mapper)));
        UpdateRows(layout);
        RaisePropertyChanged(nameof(Rows));
        _contentChanged(this);
    }

    void IUserStepView.UpdateLayout(IControlLayout layout)
    {
        UpdateRows(layout);
        RaisePropertyChanged(nameof(ControlLayout));
    }

    private void UpdateRows(IControlLayout layout)
    {
        ControlLayout = layout;
        // Rows is emptied and refilled in full each time, and each row gets its position from the
        // order InRows returns.
        Rows.Clear();
        Rows.AddRange(
            layout.InRows(_controlViewModels)
                .Select((vms, idx) => CreateControlRow(vms.ToList(), idx))
                .ToList()
        );
    }

    private static RowViewModel CreateControlRow(List<ControlViewModel> controlViewModels, int index)
    {
        // Every control in a row gets an equal share of twelve columns by integer division: three
        // controls get 4 each, five get 2 each.
        controlViewModels.ForEach(c => c.ColSpan = 12 / controlViewModels.Count);
        return new RowViewModel(controlViewModels, index);
    }

    public bool ContainsGridOrCalendar()
    {
        return _controlViewModels.OfType<GridTableViewModel>().Any() ||
               _controlViewModels.OfType<CalendarDatePickerViewModel>().Any();
    }

    private void PresenterGotFocus(IControlPresenter presenter)
    {
        _presenter.OnFocusedControl.Start(presenter);
    }

    private void PresenterGotBlurred()
    {
        _presenter.OnBlurredControl.Start();
    }
}
