/*
 * Represents one file entry in a file gallery. Delete, edit and preview each start a matching
 * presenter step. Name, type, permissions and download state arrive from the presenter through
 * Initialize and UpdateIsDownloading. The constructor enrols this view before it starts the
 * initialize step.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

namespace Client.ViewModels.Controls;

public class FileGalleryFileViewModel : ControlViewModel, IFileGalleryFileView
{
	private readonly IFileGalleryFilePresenter _presenter;

	public FileGalleryFileViewModel(IFileGalleryFilePresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public bool IsDownloading { get; private set; }
	public bool IsAnnotationEditable { get; private set; }
	public bool IsDeletable { get; private set; }
	public FileGalleryFileType FileType { get; private set; }

	public string Name { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Delete()
	{
		// Only asks the presenter to remove the file; this view model keeps no list and changes no
		// state here.
		_presenter.OnRequestRemoveFile.Start();
	}

	public void Edit()
	{
		_presenter.OnRequestEdit.Start();
	}

	public void Preview()
	{
		_presenter.OnRequestFileViewer.Start();
	}

	public void Initialize(
		string name,
		FileGalleryFileType fileType,
		bool deletable,
		bool isDownloading,
		bool isAnnotationEditable)
	{
		Name = name;
		FileType = fileType;
		IsDeletable = deletable;
		IsDownloading = isDownloading;
		IsAnnotationEditable = isAnnotationEditable;
		RaisePropertyChanged(nameof(Name));
	}

	public void UpdateIsDownloading(bool isDownloading)
	{
		// Only the download flag is refreshed, so a running download can be shown without sending
		// the rest of the entry data again.
		IsDownloading = isDownloading;
		RaisePropertyChanged(nameof(IsDownloading));
	}
}
