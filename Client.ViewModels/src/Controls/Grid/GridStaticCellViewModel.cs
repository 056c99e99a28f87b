using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Computed;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// Grid cell with static text — presents a text title and a text
/// label with a vertically centered text.
/// </summary>
public class GridStaticCellViewModel : GridDetailCellViewModel, IGridStaticCellView
{
    public string Title { get; private set; } = null!;

    public string Text { get; set; } = null!;

    public GridStaticCellViewModel(IGridStaticCellPresenter presenter)
    {
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    public void Initialize(string title, string text)
    {
        Title = title;
        Text = text;
        // Text has a public setter that does not notify, so this call tells the screen.
        RaisePropertyChanged(nameof(Text));

        CompleteInitialization();
    }

    public void UpdateText(string text)
    {
        Text = text;
        RaisePropertyChanged(nameof(Text));

        // Propagates presenter text updates to the owning detail view.
        PropertyChangedAction();
    }
}
