/*
 * Builds a list presentation from a mixed sequence of categories and rows. Initialize turns each
 * entry into a category or row item view model and adds it to Items, and also stores the prompt,
 * the row-style flag, the row count and the strings. Row clicks come back from the UI with the
 * row's position and are passed to the presenter.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Framework.Util;
using Client.ViewModels.Controls.ListPresentation;

namespace Client.ViewModels.Controls;

public class ListPresentationListViewModel : ControlViewModel, IListPresentationListView
{
	private readonly IListPresentationListPresenter _presenter;

	/// <summary>
	/// Initialize adds to this collection through AddRange; the collection object itself is never
	/// replaced.
	/// </summary>
	public ResettableCollection<ListPresentationListItemViewModel> Items { get; } = new();

	public string Prompt { get; private set; }
	public bool HasRowStyles { get; private set; }
	public int TotalRowsCount { get; private set; }

	public IListSelectionStrings Strings { get; private set; }

	public bool ContainsImages { get; private set; }

	public void OnRowClick(ListPresentationPosition position)
	{
		_presenter.OnRowClick.Start(position);
	}

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public ListPresentationListViewModel(IListPresentationListPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public void Initialize(
		string prompt,
		IEnumerable<Either<ListPresentationListCategory, ListPresentationListRow>> list,
		bool hasRowStyles,
		int totalAmountOfDataRows,
		IListSelectionStrings strings,
		bool containsImages)
	{
		Prompt = prompt;
		Items.AddRange(list.Select(Create));
		HasRowStyles = hasRowStyles;
		TotalRowsCount = totalAmountOfDataRows;
		Strings = strings;
		ContainsImages = containsImages;
		RaisePropertyChanged(nameof(Prompt));
	}

	private static ListPresentationListItemViewModel Create(
		Either<ListPresentationListCategory, ListPresentationListRow> input)
	{
		// Match applies the first function to a category and the second to a row. A category keeps
		// only its text, and a row's hyperlink is reduced to a flag saying whether it has one.
		return input.Match<ListPresentationListItemViewModel>(
			cat => new ListPresentationListCategoryViewModel(cat.Text),
			row => new ListPresentationListRowViewModel(
				row.LargeText,
				row.SmallText,
				row.Color,
				row.IsFirstItem,
				row.Position,
				row.Hyperlink.IsSome(),
				row.IconSource,
				row.FileIconSource,
				row.ContainsImages));
	}
}
