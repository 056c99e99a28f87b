/*
 * Shows a category title within a list presentation. The presenter supplies the text through
 * Initialize once the constructor has enrolled this view and started initialization.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Category;

namespace Client.ViewModels.Controls;

public class ListPresentationCategoryViewModel : ControlViewModel, IListPresentationCategoryView
{
	public string Text { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Initialize(string text)
	{
		Text = text;
		RaisePropertyChanged(nameof(Text));
	}

	public ListPresentationCategoryViewModel(IListPresentationCategoryPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}
}
