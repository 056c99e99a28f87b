/*
 * Two fixed step controls that hold no variable: a button that moves the step forward when
 * clicked, and a text shown for a step without controls. Each builds its view on initialize
 * through an enrolled view made over the UI thread runner. Both always validate true and return
 * false for every scanned value, so neither holds the step back.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The button under a user step's controls that moves the step on.
/// </summary>
public sealed class UserStepButtonPresenter : IUserStepButtonPresenter, IStepControl
{
    private readonly EnrolledView<IUserStepButtonView> _view;

    public UserStepButtonPresenter(IUserStepNavigation step, string text, ColorCode colorCode, IUIThreadRunner uiThreadRunner, PresenterActionFactory actions)
    {
        _view = new EnrolledView<IUserStepButtonView>(uiThreadRunner);
        // The button is set enabled and default once and is not updated again here, so its state
        // never follows the other controls' validity.
        OnInitialize = actions.Create(() => _view.Show(view => view.Initialize(text, isEnabled: true, isDefault: true, colorCode)));
        // A click calls the step's Forward directly; this presenter checks nothing first.
        OnClicked = actions.Create(step.Forward);
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction OnClicked { get; }

    public Unenroller Enrol(IUserStepButtonView view) => _view.Enrol(view, _ => { });

    public T Select<T>(IControlMapper<T> mapper) => mapper.UserStepButton(this);

    public Task<bool> Validate() => Task.FromResult(true);

    /// <summary>
    /// Returning false tells the caller that this control took no scan.
    /// </summary>
    public bool TakeScannedValue(string value) => false;
}

/// <summary>
/// What a user step without controls shows.
/// </summary>
public sealed class GenericNoDataIndicatorPresenter : IGenericNoDataIndicatorPresenter, IStepControl
{
    private readonly EnrolledView<IGenericNoDataIndicatorView> _view;

    public GenericNoDataIndicatorPresenter(string text, IUIThreadRunner uiThreadRunner, PresenterActionFactory actions)
    {
        _view = new EnrolledView<IGenericNoDataIndicatorView>(uiThreadRunner);
        OnInitialize = actions.Create(() => _view.Show(view => view.Initialize(text)));
    }

    public PresenterAction OnInitialize { get; }

    public Unenroller Enrol(IGenericNoDataIndicatorView view) => _view.Enrol(view, _ => { });

    public T Select<T>(IControlMapper<T> mapper) => mapper.GenericNoDataIndicator(this);

    public Task<bool> Validate() => Task.FromResult(true);

    public bool TakeScannedValue(string value) => false;
}
