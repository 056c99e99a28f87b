/*
 * Declares the static text control's contracts. The view is initialized once with styled text and
 * whether it can take focus.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.StaticText;

public interface IStaticTextPresenter : IControlPresenter, IViewPresenter<IStaticTextView>
{
    PresenterAction OnInitialize { get; }
}

public interface IStaticTextView
{
    void Initialize(StyledText text, bool focusable);
}
