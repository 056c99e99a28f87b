/*
 * Represents one row of an image selection: a required left item and an optional right item. The
 * presenter can replace either item when its selection changes.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Row;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class ImageSelectionRowViewModel : ControlViewModel, IImageSelectionRowView
{
	public ImageItem LeftItem { get; private set; }
	/// <summary>
	/// Empty until Initialize, so a row with no right-hand image still has a defined value.
	/// </summary>
	public IMaybe<ImageItem> RightItem { get; private set; } = Actually.No<ImageItem>();

	public ImageSelectionRowViewModel(IImageSelectionRowPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		presenter.Enrol(this);
		presenter.OnInitialize.Start();
	}

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public void Initialize(ImageItem leftItem, IMaybe<ImageItem> rightItem)
	{
		LeftItem = leftItem;
		RightItem = rightItem;
		RaisePropertyChanged(string.Empty);
	}

	public void UpdateLeftItemSelectness(ImageItem leftItem)
	{
		LeftItem = leftItem;
		RaisePropertyChanged(nameof(LeftItem));
	}

	public void UpdateRightItemSelectness(ImageItem rightItem)
	{
		// Wraps the item as present, so after this call RightItem is never empty.
		RightItem = rightItem.ToSome();
		RaisePropertyChanged(nameof(RightItem));
	}
}
