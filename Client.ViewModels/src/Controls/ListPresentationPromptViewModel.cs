/*
 * Shows the prompt of a list presentation. The presenter sets it through Initialize after the
 * constructor has enrolled this view and started the initialize step.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Prompt;

namespace Client.ViewModels.Controls;

public class ListPresentationPromptViewModel : ControlViewModel, IListPresentationPromptView
{
	public string Prompt { get; private set; }

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Initialize(string prompt)
	{
		Prompt = prompt;
		RaisePropertyChanged(nameof(Prompt));
	}

	public ListPresentationPromptViewModel(IListPresentationPromptPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}
}
