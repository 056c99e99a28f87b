/*
 * Presenter of a header control and its view, which is initialized with styled text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Header;

public interface IHeaderPresenter : IControlPresenter, IViewPresenter<IHeaderView>
{
    PresenterAction OnInitialize { get; }
}

public interface IHeaderView
{
    void Initialize(StyledText styledText);
}
