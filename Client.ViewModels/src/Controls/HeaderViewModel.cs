/*
 * Holds the styled text of a header control and raises a change whenever the presenter assigns new
 * text through Initialize.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Header;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace Client.ViewModels.Controls;

public class HeaderViewModel : ControlViewModel, IHeaderView
{
	/// <summary>
	/// Starts as empty, left-aligned text with no spans, so bindings read a valid value before
	/// initialization.
	/// </summary>
	private StyledText _styledText = new(
		"",
		Array.Empty<StyleSpan>(),
		TextAlignment.Left
	);

	public HeaderViewModel(IHeaderPresenter presenter, Action<IControlPresenter> presenterGotFocus)
		: base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public StyledText StyledText
	{
		get => _styledText;
		// Every change to the text goes through this setter, so each one raises a notification.
		private set
		{
			_styledText = value;
			RaisePropertyChanged(nameof(StyledText));
		}
	}

	public void Initialize(StyledText styledText)
	{
		StyledText = styledText;
	}
}
