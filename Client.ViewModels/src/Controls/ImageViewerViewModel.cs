/*
 * Holds what an image viewer needs: an optional image URI, an optional icon stream factory, a
 * URI-validity flag and the strings, all set by the presenter. IsFullScreen alone has a public
 * setter, so the UI changes it directly.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class ImageViewerViewModel : ControlViewModel, IImageViewerView
{
	public IMaybe<string> ImageUri { get; private set; } = Actually.No<string>();
	/// <summary>
	/// The icon is held as a factory rather than a stream, so the stream is opened only when the
	/// factory is called.
	/// </summary>
	public IMaybe<Func<Task<Stream>>> IconFile { get; private set; } = Actually.No<Func<Task<Stream>>>();
	public bool ValidUri { get; private set; }
	public bool IsFullScreen { get; set; }
	public IImageViewerStrings Strings { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public ImageViewerViewModel(IImageViewerPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}

	public void Initialize(IMaybe<string> uri, IMaybe<Func<Task<Stream>>> iconFile, bool validUri,
		IImageViewerStrings strings)
	{
		ImageUri = uri;
		IconFile = iconFile;
		ValidUri = validUri;
		Strings = strings;
		RaisePropertyChanged(nameof(ImageUri));
	}
}
