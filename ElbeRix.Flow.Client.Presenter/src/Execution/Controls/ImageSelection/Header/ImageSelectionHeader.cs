/*
 * Presenter of an image selection header and its view, which is initialized with only a prompt.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Header;

public interface IImageSelectionHeaderPresenter : IControlPresenter, IViewPresenter<IImageSelectionHeaderView>
{
    PresenterAction OnInitialize { get; }
}

public interface IImageSelectionHeaderView
{
    void Initialize(string prompt);
}
