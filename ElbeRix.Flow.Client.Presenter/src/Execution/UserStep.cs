/*
 * Contract between a user step presenter and its view. The presenter is initialized and re-laid
 * out with a ControlWidth, and is told of scanned values and of controls gaining or losing focus.
 * The view is built from control selectors and a layout, and controls are focused by index into
 * that list.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IUserStepPresenter : IViewPresenter<IUserStepView>
{
    PresenterAction<ControlWidth> OnInitialize { get; }
    PresenterAction<ControlWidth> OnUpdateLayout { get; }
    PresenterAction<string> OnScannedValue { get; }
    PresenterAction<IControlPresenter> OnFocusedControl { get; }
    PresenterAction OnBlurredControl { get; }
}

public interface IUserStepView
{
    void FocusControl(int index);
    void BlurFocus();
    void Initialize(StepInstanceId? stepInstanceId, Guid userStepIdentifier, IReadOnlyList<IControlSelector> controlSelectors, IControlLayout layout, IMaybe<int> currentFocusIndex);
    /// <summary>
    /// Patches the view in place by replacing count selectors from start with the new ones,
    /// together with a new layout.
    /// </summary>
    void UpdateControlRange(int start, int count, IReadOnlyList<IControlSelector> newControlSelectors, IControlLayout layout);
    void UpdateLayout(IControlLayout layout);
}
