/*
 * Presenter of a record field and its view, which is set up with prompt, value, text size and
 * focusability, and whose value can be updated later.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.RecordField;

public interface IRecordFieldPresenter : IControlPresenter, IViewPresenter<IRecordFieldView>
{
    PresenterAction OnInitialize { get; }
}

public interface IRecordFieldView
{
    void Initialize(string prompt, string value, bool bigText, bool focusable);
    void UpdateValue(string value);
}
