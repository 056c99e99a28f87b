/*
 * Texts handed to the image viewer's view; it declares none beyond IStrings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;

public interface IImageViewerStrings : IStrings
{
}
