/*
 * Connects a file gallery add-files button to its presenter. User actions go to the presenter as
 * steps, and the presenter sends state back through Initialize, UpdateProcess and
 * PromptSizeDecision. The constructor enrols the view and then starts initialization, so the
 * properties below stay unset until the presenter calls Initialize. A size decision reaches UI
 * subscribers as an event that carries the presenter's callback.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Button;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

namespace Client.ViewModels.Controls;

public class FileGalleryButtonViewModel : ControlViewModel, IFileGalleryButtonView
{
	private readonly IFileGalleryButtonPresenter _presenter;

	public FileGalleryButtonViewModel(IFileGalleryButtonPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		// The view is enrolled before the initialize step starts, so the presenter can reach this
		// view while that step runs.
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public bool Busy { get; private set; }
	public bool HasFiles { get; private set; }
	public bool CanUseCamera { get; private set; }
	public IFileGalleryStrings Strings { get; private set; }
	public bool AllowAddMany { get; private set; }
	public IReadOnlyList<string> AllowedFileTypes { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void AddFiles(IEnumerable<FileInputData> files)
	{
		_presenter.OnAddFiles.Start(files);
	}

	public void Initialize(
		IFileGalleryStrings strings,
		bool canUseCamera,
		bool hasFiles,
		bool busy,
		bool allowAddMany,
		IReadOnlyList<string> allowedFileTypes)
	{
		Strings = strings;
		CanUseCamera = canUseCamera;
		HasFiles = hasFiles;
		Busy = busy;
		AllowAddMany = allowAddMany;
		AllowedFileTypes = allowedFileTypes;
		RaisePropertyChanged(nameof(Strings));
	}

	public event EventHandler<PromptSizeDecisionEventArgs> PromptedSizeDecision;

	public void PromptSizeDecision(Action<FileSizeMode> mode)
	{
		PromptedSizeDecision?.Invoke(this, new PromptSizeDecisionEventArgs(mode));
	}

	public void UpdateProcess(bool busy)
	{
		Busy = busy;
		RaisePropertyChanged(nameof(Busy));
	}
}
