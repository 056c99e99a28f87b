/*
 * Presenter of an image selection row and its view. A row always has a left item and may have a
 * right one, and each side's selection is refreshed separately.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Row;

public interface IImageSelectionRowPresenter : IControlPresenter, IViewPresenter<IImageSelectionRowView>
{
    PresenterAction OnInitialize { get; }
}

public interface IImageSelectionRowView
{
    void Initialize(ImageItem leftItem, IMaybe<ImageItem> rightItem);
    void UpdateLeftItemSelectness(ImageItem leftItem);
    void UpdateRightItemSelectness(ImageItem rightItem);
}
