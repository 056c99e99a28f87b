/*
 * Declares the time picker's contracts. The view is initialized with title, optional value,
 * whether empty is allowed, and its strings. The presenter takes a new optional value or an
 * invalid mark.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;

public interface ITimePickerPresenter : IControlPresenter, IViewPresenter<ITimePickerView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<IMaybe<DateTime>> OnSetValue { get; }
    PresenterAction OnSetInvalid { get; }
}

public interface ITimePickerView
{
    void Initialize(string title, IMaybe<DateTime> value, bool allowEmpty, ITimePickerStrings strings);
}
