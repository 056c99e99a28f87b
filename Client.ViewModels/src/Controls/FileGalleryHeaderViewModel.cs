/*
 * Displays a file gallery header title, which the presenter supplies through Initialize after the
 * constructor enrols the view and starts initialization.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Header;

namespace Client.ViewModels.Controls;

public class FileGalleryHeaderViewModel : ControlViewModel, IFileGalleryHeaderView
{
	public FileGalleryHeaderViewModel(IFileGalleryHeaderPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}

	public string Title { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Initialize(string title)
	{
		Title = title;
		// An empty property name is the INotifyPropertyChanged convention for "any property may
		// have changed".
		RaisePropertyChanged(string.Empty);
	}
}
