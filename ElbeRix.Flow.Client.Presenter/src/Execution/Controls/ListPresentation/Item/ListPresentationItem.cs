/*
 * Presenter of one item of a list presentation, which acts on initialization and row clicks, and
 * its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Item;

public interface IListPresentationItemPresenter : IControlPresenter, IViewPresenter<IListPresentationItemView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnRowClick { get; }
}

public interface IListPresentationItemView
{
    /// <summary>
    /// The colour style, icon source string and icon stream factory are all optional, so an item
    /// can be shown with none of them.
    /// </summary>
    void Initialize(string largeText, string smallText, IMaybe<ColorCode> itemStyle, bool showSpacer, bool hasHyperlink, bool makeItemStyleSpace, IMaybe<string> iconSource, IMaybe<Func<Task<Stream>>> fileIconSource, bool containsImages);
}
