/*
 * The transition presenter only initializes its view. The view then takes visibility changes and
 * updates that carry an optional current progress message and the list of earlier ones.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface ITransitionPresenter : IViewPresenter<ITransitionView>
{
    PresenterAction OnInitialize { get; }
}

public interface ITransitionView
{
    void Initialize(bool visible, IMaybe<string> currentProgressMessage, IReadOnlyList<string> previousProgressMessages);
    void SetVisible(bool visible);
    void Update(IMaybe<string> currentProgressMessage, IReadOnlyList<string> previousProgressMessages);
}
