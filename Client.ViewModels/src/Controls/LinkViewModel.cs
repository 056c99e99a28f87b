/*
 * Shows a link as large and small text with a link type, and passes open requests to the
 * presenter.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

namespace Client.ViewModels.Controls;

public class LinkViewModel : ControlViewModel, ILinkView
{
	private readonly ILinkPresenter _presenter;

	public LinkViewModel(ILinkPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public void Initialize(string large, string small, LinkType type)
	{
		Large = large;
		Small = small;
		LinkType = type;
		RaisePropertyChanged(nameof(Large));
	}

	public void OpenLink()
	{
		// The view holds no address of its own; opening the link is left to the presenter step.
		_presenter.OnRequestOpenLink.Start();
	}

	public string Large { get; private set; }
	public string Small { get; private set; }
	public LinkType LinkType { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}
}
