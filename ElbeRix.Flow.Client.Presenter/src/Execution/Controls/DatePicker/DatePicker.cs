/*
 * Date picker control: the view gets a title, an optional date, whether empty is allowed and the
 * date-time strings. The presenter takes an optional new date or is told the input is invalid.
 */
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.DatePicker;

public interface IDatePickerPresenter : IControlPresenter, IViewPresenter<IDatePickerView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<IMaybe<DateTime>> OnSetValue { get; }
    PresenterAction OnSetInvalid { get; }
}

public interface IDatePickerView
{
    void Initialize(string title, IMaybe<DateTime> value, bool allowEmpty, IDateTimeStrings strings);
}
