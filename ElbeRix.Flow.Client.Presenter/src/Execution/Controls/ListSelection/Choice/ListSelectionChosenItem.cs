/*
 * Presenter of an item chosen in a list selection, which acts on initialization and deletion, and
 * its view, which shows text, detail, an optional colour and optional icons.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Choice;

public interface IListSelectionChosenItemPresenter : IControlPresenter, IViewPresenter<IListSelectionChosenItemView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnDelete { get; }
}

public interface IListSelectionChosenItemView
{
    void Initialize(string text, string detail, IMaybe<ColorCode> itemColor, bool makeItemStyleSpace, IMaybe<string> iconSource, IMaybe<Func<Task<Stream>>> fileIconSource, bool containsImages);
}
