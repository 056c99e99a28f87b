/*
 * Shows a collapsible category header in a file gallery. It passes clicks to the presenter and
 * mirrors the collapsed state that the presenter reports through Initialize and UpdateCollapsed.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Category;

namespace Client.ViewModels.Controls;

public class FileGalleryCategoryViewModel : ControlViewModel, IFileGalleryCategoryView
{
	private readonly IFileGalleryCategoryPresenter _presenter;

	public FileGalleryCategoryViewModel(IFileGalleryCategoryPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public bool Collapsed { get; private set; }
	public string Title { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Collapse()
	{
		// Requests the opposite of the current state: with Collapsed false it asks for true. The
		// property itself changes only when the presenter calls UpdateCollapsed.
		_presenter.OnGroupClick.Start(!Collapsed);
	}

	public void Initialize(string title, bool collapsed)
	{
		Title = title;
		Collapsed = collapsed;
		RaisePropertyChanged(string.Empty);
	}

	public void UpdateCollapsed(bool collapsed)
	{
		Collapsed = collapsed;
		RaisePropertyChanged(nameof(Collapsed));
	}
}
