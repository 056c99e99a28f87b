/*
 * View model for a grid with no rows. It enrols with its presenter and starts the presenter's
 * initialization. Initialize then receives the display text, the add-button text and whether
 * adding is allowed.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Empty;

namespace Client.ViewModels.Controls.Grid;

public class GridEmptyViewModel: ControlViewModel, IGridEmptyView
{
    public bool AllowAdd { get; private set; }

    public string AddText { get; private set; } = null!;

    /// <summary>
    /// Gets the text of the button to be displayed on the grid view
    /// when empty.
    /// </summary>
    public string Text { get; private set; } = null!;

    public GridEmptyViewModel(IGridEmptyPresenter presenter, Action<IControlPresenter> presenterGotFocus) :
        base(presenter, presenterGotFocus)
    {
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    /// <summary>
    /// Raises no property change, so these values reach only a view that reads them afterwards.
    /// </summary>
    public void Initialize(string text, string addText, bool allowAdd)
    {
        Text = text;
        AddText = addText;
        AllowAdd = allowAdd;
    }
}
