/*
 * Presenter of a grid row shown as a record, and its view, which gets an optional row colour, each
 * field's title, value and optional colour, and selection and edit flags.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Record;

public interface IGridRecordPresenter : IControlPresenter, IViewPresenter<IGridRecordView>
{
    PresenterAction OnInitialize { get; }
}

public interface IGridRecordView
{
    void Initialize(IMaybe<ColorCode> rowColor, IReadOnlyList<(string title, string value, IMaybe<ColorCode> color)> fields, bool isSelectable, bool isSelected, bool isEditable);
}
