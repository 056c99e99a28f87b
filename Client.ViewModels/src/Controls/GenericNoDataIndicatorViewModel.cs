/*
 * Holds the text shown when a control has no data. The presenter sets it through Initialize once
 * the constructor has enrolled this view.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;

namespace Client.ViewModels.Controls;

public class GenericNoDataIndicatorViewModel : ControlViewModel, IGenericNoDataIndicatorView
{
	public GenericNoDataIndicatorViewModel(
		IGenericNoDataIndicatorPresenter presenter,
		Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}

	public string Text { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Initialize(string text)
	{
		Text = text;
		RaisePropertyChanged(string.Empty);
	}
}
