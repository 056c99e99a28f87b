/*
 * Presenter of a list selection's disclosure button, which acts on clicks, and its view.
 * Initialize and Update take the same text, optional detail and optional colour, so the button can
 * change without being set up again.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Disclosure;

public interface IListSelectionDisclosureButtonPresenter : IControlPresenter, IViewPresenter<IListSelectionDisclosureButtonView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnClicked { get; }
}

public interface IListSelectionDisclosureButtonView
{
    void Initialize(string text, IMaybe<string> detailText, IMaybe<ColorCode> itemColor);
    void Update(string text, IMaybe<string> detailText, IMaybe<ColorCode> itemColor);
}
