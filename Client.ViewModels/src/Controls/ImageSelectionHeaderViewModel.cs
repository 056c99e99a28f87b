/*
 * Shows the prompt above an image selection. The presenter fills it through Initialize after the
 * constructor enrols this view and starts initialization.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Header;

namespace Client.ViewModels.Controls;

public class ImageSelectionHeaderViewModel
	: ControlViewModel, IImageSelectionHeaderView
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

	public ImageSelectionHeaderViewModel(IImageSelectionHeaderPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}
}
