/*
 * Displays one item of a list presentation: large and small text, an optional colour style and
 * layout flags. A click on the row goes to the presenter. The text starts as empty strings and the
 * style as an empty maybe, so bindings have defined values before Initialize runs.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Item;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class ListPresentationItemViewModel : ControlViewModel, IListPresentationItemView
{
	private readonly IListPresentationItemPresenter _presenter;

	public string SmallText { get; private set; } = string.Empty;
	public string LargeText { get; private set; } = string.Empty;
	public IMaybe<ColorCode> ItemStyle { get; private set; } = Actually.No<ColorCode>();
	public bool MakeItemStyleSpace { get; private set; }
	public bool HasHyperlink { get; private set; }
	public bool ShowSpacer { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public ListPresentationItemViewModel(IListPresentationItemPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public void Initialize(
		string largeText,
		string smallText,
		IMaybe<ColorCode> itemStyle,
		bool showSpacer,
		bool hasHyperlink,
		bool makeItemStyleSpace,
		IMaybe<string> iconSource,
		IMaybe<Func<Task<Stream>>> fileIconSource,
		bool containsImages)
	{
		LargeText = largeText;
		SmallText = smallText;
		ItemStyle = itemStyle;
		ShowSpacer = showSpacer;
		HasHyperlink = hasHyperlink;
		MakeItemStyleSpace = makeItemStyleSpace;
		// Raises one change with an empty name, so every bound property is refreshed by a single
		// notification.
		RaisePropertyChanged(string.Empty);
	}

	public void Click()
	{
		_presenter.OnRowClick.Start();
	}
}
